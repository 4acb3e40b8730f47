/*
 * Serializable container holding saved-work lists keyed by string and photo lists, each paired
 * with a deletion counterpart.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CloudInfo
{
	public Dictionary<string, List<SavedWorkInfo>> m_dict;
	public Dictionary<string, List<SavedWorkInfo>> m_deleteDict;

	public List<PhotoInfo> m_photoList;
	public List<PhotoInfo> m_photoDeleteList;
}
