/*
 * Shows joinable hosts on the join page. LAN results and online results arrive separately. Each
 * setup call rebuilds only its own kind of row and tells the kinds apart by whether matchInfo is
 * set. Refresh asks ClientNetworker for new lists, and Join connects to a LAN host.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.Match;

public class JoinWindow : LibrarySubPageView
{
	[SerializeField] HostElementView elementViewPrefab;
	[SerializeField] Transform parent;

	protected override string WindowName
	{
		get { return "join"; }
	}	
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}

	void OnDisable()
	{
	}
	
	public void SetupLocalRooms(List<LanConnectionInfo> infos)
    {
	    HostElementView[] elements = parent.GetComponentsInChildren<HostElementView>();
	    foreach (var element in elements)
	    {
		    // Rows without matchInfo are LAN rows; online rows are left in place, so the two lists
		    // do not wipe each other.
		    if (element.matchInfo == null)
			    Destroy(element.gameObject);
	    }
        for (int i = 0; i < infos.Count; i++)
	    {
		    HostElementView el = Instantiate(elementViewPrefab, parent);
		    el.lanInfo = infos[i];
		    el.gameObject.SetActive(true);
	    }
    }
	
	public void SetupOnlineRooms(List<MatchInfoSnapshot> infos)
    {
	    HostElementView[] elements = parent.GetComponentsInChildren<HostElementView>();
	    foreach (var element in elements)
	    {
		    if (element.matchInfo != null)
			    Destroy(element.gameObject);
	    }
        for (int i = 0; i < infos.Count; i++)
	    {
		    HostElementView el = Instantiate(elementViewPrefab, parent);
		    el.matchInfo = infos[i];
		    el.gameObject.SetActive(true);
	    }
    }

    public void Refresh()
	{
		ClientNetworker.Instance.Refresh();
	}

	public void Join(HostElementView hostElementView)
	{
		// Only LAN rows are joined here; a row that has matchInfo does nothing.
		if (hostElementView.matchInfo == null)
			ClientNetworker.Instance.JoinLocal(hostElementView.lanInfo);
	}
	
	public override MainMenuPage GetMenuPage()
	{
		return MainMenuPage.Join;
	}

	public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
	{
		return WindowOpenStyle.FromRight;
	}
}
