/*
 * Stores event rows as a Unity asset in named sheets, each row holding an event ID, info text,
 * love points and a level range.
 */
using UnityEngine;
using System.Collections.Generic;

public class Entity_EventList : ScriptableObject {
	[System.Serializable]
	public class Param
	{
		public int eventID;
		public string info;
		public int lovePoint;
		public int LvMin;
		public int LvMax;
	}
	[System.Serializable]
	public class Sheet
	{
		public string name = string.Empty;
		public List< Entity_EventList.Param > list = new List< Entity_EventList.Param >();
	}
	public List< Entity_EventList.Sheet > sheets = new List< Entity_EventList.Sheet >();
}
