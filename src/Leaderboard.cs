/*
 * Plain serializable records for per-level results, a friend's progress and help requests; only
 * the friend record can write itself out, as an XML fragment.
 */
using System;
using UnityEngine;
using U3DXT.iOS.Native;
using U3DXT.iOS.Native.Extensions;

[System.Serializable]
public class LevelResult
{
	public int level;
	public int score;
	public int stars;
}

[System.Serializable]
public class FriendPlayerData
{
	public string name;
	public string id;
	public Texture2D avatar;
	public bool isLastLevel;
	
	public int level;
	public int stars;
	public int score;
	
	public LevelResult result = new LevelResult();
	
	/// <summary>
	/// Returns six sibling elements joined by newlines, with no root element and no trailing
	/// newline; id and name are escaped, avatar gives the texture's name or stays empty, and
	/// isLastLevel and result are left out.
	/// </summary>
	public string ToXML() {
		string result = string.Empty;
		
		result += "<id>"+ System.Security.SecurityElement.Escape(id) +"</id>\n";
		result += "<name>"+ System.Security.SecurityElement.Escape(name) +"</name>\n";
		result += "<avatar>"+ (avatar != null ? avatar.name: string.Empty) +"</avatar>\n";
		result += "<level>"+ level +"</level>\n";
		result += "<stars>"+ stars +"</stars>\n";
		result += "<score>"+ score +"</score>";
		
		return result;
	}
}

[System.Serializable]
public class HelpRequestData
{
	public string friendId;
	public int friendLevel;
}
