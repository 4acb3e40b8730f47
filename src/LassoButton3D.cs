using UnityEngine;
using UnityEngine.EventSystems;

/// <inheritdoc cref="LassoButton"/>
public class LassoButton3D : LassoButton { }
