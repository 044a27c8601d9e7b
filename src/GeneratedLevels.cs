using System.Xml.Serialization;
using UnityEngine;
public partial class GeneratedLevels {
	static string[] levelNames = new string[165 ]; 
	static string[] levelStrings = new string[165 ];			
}
