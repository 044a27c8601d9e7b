/*
 * Holds the spotlight choice: a first-choice title ID plus ordered alternatives. ToXML and FromXML
 * convert it to and from a Spotlight element with one Try child and any number of Alt children.
 * FromXML trims alternatives, drops empty ones and leaves Alternatives null when none remain;
 * ToXML also skips empty alternatives.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;

[Serializable]
public sealed class OtherTitles_Spotlight
{
	public string FirstOption = string.Empty;
	public string[] Alternatives;
	
	public bool IsEmpty()
	{
		bool hasAnyAlternative = false;
		if(Alternatives != null && Alternatives.Length > 0)
		{
			foreach(string alt in Alternatives)
			{
				if(!string.IsNullOrEmpty(alt))
				{
					hasAnyAlternative = true;
					break;
				}
			}
		}
		
		// For example, an empty FirstOption with alternatives "" and null counts as empty, while
		// any one non-empty alternative makes it non-empty.
		return string.IsNullOrEmpty(FirstOption) && !hasAnyAlternative;
	}
    
    public int NumAlternatives()
    {
        // Counts every array slot, empty strings included.
        return Alternatives == null ? 0 : Alternatives.Length; 
    }
	
	public string ToXML()
	{
		string xmlContent = string.Empty;
		StringBuilder alts = new StringBuilder();
		if(Alternatives != null && Alternatives.Length > 0)
		{
			foreach(string alt in Alternatives)
			{
				if(!string.IsNullOrEmpty(alt))
				{
					alts.Append(string.Format("<Alt>{0}</Alt>", alt));
				}
			}
			xmlContent = alts.ToString();
		}
		
		return string.Format("<Spotlight><Try>{0}</Try>{1}</Spotlight>", FirstOption, xmlContent);
	}
	
	public static OtherTitles_Spotlight FromXML(XmlNode xml)
	{
		OtherTitles_Spotlight ret = new OtherTitles_Spotlight();
		
		XmlNode firstOptionNode = xml.SelectSingleNode("Try");
		
		// FirstOption keeps InnerXml as is, while alternatives below are trimmed.
		ret.FirstOption = firstOptionNode == null ? string.Empty : firstOptionNode.InnerXml;
		
		XmlNodeList alts = xml.SelectNodes("Alt");
		if(alts != null && alts.Count > 0)
		{
			List<string> alternatives = new List<string>();
			foreach(XmlNode node in alts)
			{
				string title = node.InnerXml.Trim();
				if(!string.IsNullOrEmpty(title))
				{
					alternatives.Add(title);
				}
			}
			
			if(alternatives.Count > 0)
			{
				ret.Alternatives = alternatives.ToArray();
			}
		}
					
		return ret;
	}
}
