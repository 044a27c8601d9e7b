using UnityEngine;
using System.Xml;

public class GeneratedLevelCollectionHelper{
	
	public static LevelCollection GenerateFrom(string filename){
		
		
		//Default to a null level collection (because nunya have a filename to go off of)
		//We can't make a level collection without a name!
		if(string.IsNullOrEmpty(filename)){
			return null;
		}
		
		
		//Get the XmlDocument of the file in question
		int fileIndex = -1;
		if((GeneratedLevelCollectionXml._files!=null)&&(GeneratedLevelCollectionXml._files.Length>0)){
			for(int i=0; i<GeneratedLevelCollectionXml._files.Length; i++){
				if(string.Compare(GeneratedLevelCollectionXml._files[i], filename)==0){
					fileIndex = i;
					break;
				}
			}
		}
		
		//If there isn't an index of this file, there's not much to do
		if(fileIndex==-1){
			return null;
		}
		
		//Assert that we've got a properly loaded XmlDocument
		if(!((fileIndex>=0)&&(fileIndex<GeneratedLevelCollectionXml.xmlDocuments.Length))){
			return null;
		}
		XmlDocument levelXmlDoc = GeneratedLevelCollectionXml.xmlDocuments[fileIndex];
		
		//Create the levelcollection
		LevelCollection collection = new LevelCollection(levelXmlDoc, filename);
		
		return collection;
	}
}
