/*
 * Window contract with settable hooks for the start and finish of opening and closing, styled,
 * deferred and fast opens, and closes that return a bool.
 */
using System;
using UnityEngine;

public interface IBaseWindow
{
	Action OnStartOpen { get; set; }

	Action OnOpen { get; set; }

	Action OnStartClose { get; set; }

	Action OnClose { get; set; }

	bool isActiveAndEnabled { get; }

	void InitCanvas(Canvas canvas, bool setClosePosition = true);

	void Open();

	void Open(WindowOpenStyle style);

	/// <summary>
	/// Both deferred opens use a time of 0.1 when none is given.
	/// </summary>
	void DeferredOpen(float time = 0.1f);

	void DeferredOpen(WindowOpenStyle style, float time = 0.1f);

	void FastOpen();

	bool Close();

	bool Close(WindowOpenStyle style);

	void FastClose();

	void SendActiveScreenEvent();
}
