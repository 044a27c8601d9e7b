/*
 * Keeps a local cache of other titles as an XML file plus PNG icons under the persistent data
 * folder. OtherTitleBlueprint converts one Item element to and from its fields. OtherTitlesIO,
 * reached through a lazily created singleton, loads or seeds the XML, lists its titles, and merges
 * a new node list into it while queuing icons not yet on disk. A coroutine then downloads that
 * queue. LoadFromDisk (or GetXML) must run before GetTitles or SyncWithThese, and SyncWithThese
 * fills the static queue that DownloadMissingIcons empties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;

using UnityEngine;

namespace ZenviDor.OtherTitles
{
	/// <summary>
	/// Holds one title. ImageURL is the remote icon address when read from a new node list, and a
	/// local PNG path once stored by SyncWithThese.
	/// </summary>
	[Serializable]
	public sealed class OtherTitleBlueprint
	{
		public String ID = String.Empty;
		public String ImageURL = String.Empty;
		public String LinkToStore_IOS = String.Empty;
		public String LinkToStore_Android = String.Empty;
		
		public String ToXML()
		{
			return String.Format(XML_FORMAT, System.Security.SecurityElement.Escape(ID), System.Security.SecurityElement.Escape(ImageURL),
				System.Security.SecurityElement.Escape(LinkToStore_IOS), System.Security.SecurityElement.Escape(LinkToStore_Android));
		}
		
		public override string ToString()
		{
			return String.Format(FORMAT, ID, ImageURL, LinkToStore_IOS, LinkToStore_Android);
		}
		
		public Boolean DoesTextureExist()
		{
			return File.Exists(this.ImageURL);
		}
		
		public Boolean HasShopUrl_iOS()
		{
			return (string.IsNullOrEmpty(LinkToStore_IOS) == false);
		}
		
		public Boolean HasShopUrl_Android()
		{
			return (string.IsNullOrEmpty(LinkToStore_Android) == false);
		}
		
		/// <summary>
		/// Checks the Android link only, as GetShopURLForCurrentPlattform returns only that link.
		/// </summary>
		public Boolean HasShopUrl_CurrentPlattform()
		{
			return HasShopUrl_Android();
		}
		
		public String GetShopURLForCurrentPlattform()
		{
			return (LinkToStore_Android);
		}
		
		/// <summary>
		/// Reads the four attributes. A missing id or imgUrl becomes "not specified" and a missing
		/// store link becomes empty, while an attribute that is present but empty stays empty.
		/// </summary>
		public static OtherTitleBlueprint FromXML(XmlNode xml)
		{
			OtherTitleBlueprint outt = new OtherTitleBlueprint();
			XmlNode node = xml.SelectSingleNode("@" + XML_ID);
			outt.ID = (node == null ? "not specified" : node.InnerText.Trim());
			
			node = xml.SelectSingleNode("@" + XML_IMG_URL);
			outt.ImageURL = (node == null ? "not specified" : node.InnerText.Trim());
			
			node = xml.SelectSingleNode("@" + XML_IOS);
			outt.LinkToStore_IOS = (node == null ? String.Empty : node.InnerText.Trim());
			
			node = xml.SelectSingleNode("@" + XML_ANDROID);
			outt.LinkToStore_Android = (node == null ? String.Empty : node.InnerText.Trim());
			
			return (outt);
		}
		
		#region Not For External Use
		
		private const String XML_FORMAT = "<Item id=\"{0}\" imgUrl=\"{1}\" ios=\"{2}\" android=\"{3}\"/>";
		private const String FORMAT = "id=\"{0}\", imgUrl=\"{1}\", ios=\"{2}\", android=\"{3}\"";
		private const String XML_ID = "id";
		private const String XML_IMG_URL = "imgUrl";
		private const String XML_IOS = "ios";
		private const String XML_ANDROID = "android";
		
		#endregion
	}
	
	/// <summary>
	/// This class is responsible for handling all disk I/O related to the OtherTitles.xml + title icons.
	/// This includes loading the XML from disk and saving it + downloading the title icon textures over the web.
	/// </summary>
	public class OtherTitlesIO
	{
		#region " Free OnCompletedDownloadingMissingIcons Callback "
		
		/// <summary>
		/// Invoked at the end of every DownloadMissingIcons run, whether or not anything was queued
		/// or downloaded.
		/// </summary>
		public static System.Action CompletedDownloadingMissingIcons = null;
		
		#endregion

		#region " Instance Accessor "

		public static OtherTitlesIO Instance 
		{ 
			get 
			{ 
				if(_instance == null)
				{
					_instance = new OtherTitlesIO();
				}
				return (_instance); 
			} 
		}
		
		#endregion
		
		#region " Free Methods Exposed To Outside Code "
		
		/// <summary>
		/// Resets the timestamp, makes sure the icon folder exists and reads the XML. On failure it
		/// seeds an empty template; otherwise it reads the timestamp and the spotlight. It finishes
		/// in a single step that yields whether loading succeeded.
		/// </summary>
		public System.Collections.IEnumerator LoadFromDisk()
		{
			//we reset out date_last_updated to give a chance later on to update this
			localDataLastUpdated = System.DateTime.MinValue;
			
			//make the directory if it doesn't exist for the img icons
			DirectoryInfo dir = new DirectoryInfo(_folderPath);
			if(dir.Exists == false)
			{
				Boolean createdFolder = true;
				try
				{
					dir.Create();
				}
				catch(Exception e)
				{
					createdFolder = false;
				}
			}
			
			//try to load the local XML from disk into _doc
			_doc = this.TryLoadXML();
			
			Boolean sucess = true;
			if(_doc == null || string.IsNullOrEmpty(_doc.InnerXml))
			{
				//we failed or the local xml was empty
				_doc = new XmlDocument();
				_doc.LoadXml(_emptyXML);
				// The seeded file carries DateTime.MinValue as its timestamp. Its single empty
				// Item later appears in GetTitles as a title with an empty ID.
				_doc.DocumentElement.SetAttribute("lastUpdate", localDataLastUpdated.ToString());
				//save
				try
				{
					// Only a failed save of the template marks the load as failed; a failed folder
					// creation does not.
					_doc.Save(_xmlPath_local);
				}
				catch(Exception e)
				{
					sucess = false;
				}
			}
			else
			{
				//try to parse the lastUpdate attribute for our local data into DateTime.
				//failing is not important, so it will fallback to DateTime.MinValue to possibly allow a later update to the local data.
				XmlNode dateNode =  _doc.SelectSingleNode("Items/@lastUpdate");
				if(dateNode != null)
				{
					string dateValue = dateNode.InnerText.Trim();
					System.DateTime dateParsed = new System.DateTime();
					Boolean couldParse = System.DateTime.TryParse(dateValue, out dateParsed);
					if(couldParse)
					{
						//update
						localDataLastUpdated = dateParsed;
					}
				}

				//check for Spotlight element
				XmlNode spotlightNode = _doc.SelectSingleNode("Items/Spotlight");
				// Without a Spotlight element, the previously stored spotlight data is kept.
				if(spotlightNode != null)
				{
					this.SetSpotlightData(spotlightNode);
				}
			}
			
			_hasLoaded = sucess;
			yield return _hasLoaded;
		}
		
		public XmlDocument GetXML(Boolean loadIfNecessary = true)
		{
			if(_hasLoaded == false)
			{
				if(loadIfNecessary)
				{
					System.Collections.IEnumerator loading = this.LoadFromDisk();
					// Drives LoadFromDisk synchronously; it has a single yield, so this loop
					// finishes in one pass.
					while(loading.MoveNext())
					{
					}
					return (_doc);
				}
				else
				{
					return null;
				}
			}
			return (_doc);
		}

		public OtherTitles_Spotlight GetSpotlightData()
		{
			return _spotLightData;
		}

		/// <summary>
		/// Throws unless a load has succeeded. Returns one blueprint per Item child of the root in
		/// document order, skipping Spotlight and any other elements.
		/// </summary>
		public List<OtherTitleBlueprint> GetTitles()
		{
			if(_doc == null || _hasLoaded == false)
			{
				throw new Exception("Trying to get titles from the OtherTitles.xml without it ever beeing loaded !");
			}
			
			List<OtherTitleBlueprint> outt = new List<OtherTitleBlueprint>();
			
			XmlNodeList titleNodes = _doc.DocumentElement.ChildNodes;
			for(Int32 i = 0 ; i < titleNodes.Count ; i++)
			{
				if(titleNodes[i].Name == "Item")
				{
					outt.Add(OtherTitleBlueprint.FromXML(titleNodes[i]));
				}
			}
			
			return (outt);
		}

		/// <summary>
		/// Downloads each queued remote icon in turn, waiting a frame at a time, and writes it as
		/// PNG to its queued local path. Failed downloads and failed writes are skipped without
		/// retry; the whole queue is then cleared and the completion callback fires.
		/// </summary>
		public System.Collections.IEnumerator DownloadMissingIcons()
		{
			// An empty queue yields once and still falls through to the clear and the callback.
			if(imagesNeededForDownload == null || imagesNeededForDownload.Count == 0)
			{
				yield return null;
			}
			else
			{
				foreach(KeyValuePair<string, string> kvp in imagesNeededForDownload)
				{
					WWW download = new WWW(kvp.Key); //we want to download the textures from the web, from whatever url == kvp.Key
					while(download == null || (download.isDone == false && string.IsNullOrEmpty(download.error))) //wait until the download as completed or failed (if there is a crash).
					{
						yield return null;
					}
					if(string.IsNullOrEmpty(download.error) == false)
					{
						download.Dispose();
						continue;
					}
					
					Texture2D tex = new Texture2D(OtherTitlesIO.CACHED_IMG_ICON_WIDTH_HEIGHT, OtherTitlesIO.CACHED_IMG_ICON_WIDTH_HEIGHT, TextureFormat.RGBA32, false);
					download.LoadImageIntoTexture(tex); //it has loaded to memory, but not to disk
					byte[] pngData = tex.EncodeToPNG(); //we encode to the png format
					download.Dispose();
					UnityEngine.Object.Destroy(tex);
					
					string localURL = kvp.Value;
					
					//write this png to disk
					FileStream fs = null;
					try
					{
						fs = File.Create(localURL);
						fs.Write(pngData, 0, pngData.Length);
					}
					catch(Exception e)
					{
					}
					//always close the file stream !
					finally
					{
						if(fs != null)
						{
							fs.Close();
						}
					}
				}
			}
			
			// Failed entries are dropped too. A later SyncWithThese queues them again if their
			// icon file is still missing.
			imagesNeededForDownload.Clear(); //because we just finished downloading those images

			if (OtherTitlesIO.CompletedDownloadingMissingIcons != null)
			{
				OtherTitlesIO.CompletedDownloadingMissingIcons();
			}

			yield return null;
		}
		
		/// <summary>
		/// This will get the spotlight data from the xml document and store it for later use.
		/// </summary>
		public void SetSpotlightData(XmlNode spotlightNode)
		{
			// A null node leaves existing data untouched; a node that fails to parse clears it.
			if (spotlightNode == null)
				return;

			_spotLightData = null; //we reset it first

			try
			{
				_spotLightData = OtherTitles_Spotlight.FromXML(spotlightNode);
			}
			catch (System.Exception e)
			{
				_spotLightData = null; //clear it, cause we couldn't load
			}


		}
		
		/// <summary>
		/// Takes a given XmlNodeLit and sets those nodes as the new local data. It also
		/// queues missing icon textures for download.
		/// NOTE: this doesn't, nor should it, force to download the missing textures !
		/// </summary>
		public void SyncWithThese(XmlNodeList nodes)
		{
			// Requires a completed load, since GetTitles throws otherwise. Each incoming title
			// keeps the local icon path of a stored title with the same ID if that file exists;
			// otherwise its icon is queued for download. The rebuilt XML then replaces both the
			// in-memory document and the file.
			List<OtherTitleBlueprint> titles_newLocal = new List<OtherTitleBlueprint>();
			
			//we want to map each one of the XmlNodes in the given list to a OtherTitleBlueprint
			List<OtherTitleBlueprint> titles_fromRemote = new List<OtherTitleBlueprint>();
			for(Int32 i = 0 ; i < nodes.Count ; i++)
			{
				titles_fromRemote.Add(OtherTitleBlueprint.FromXML(nodes[i]));
			}
			
			//we want to loop through the list of titles we got from the new xml and 
			//save and validate the icon textures.
			List<OtherTitleBlueprint> titles_fromLocal = this.GetTitles();
			foreach(OtherTitleBlueprint otherTitle in titles_fromRemote)
			{
				//first, we check if we already have an icon texture for this title with the current imageURL.
				//{
					//if we do, then it doesn't matter to loop through each title, 
						//thus checking for their ImageUrl, for only the one were currently working with has the same ID !
				//}

				Boolean hasCorrectTexture = false;
				String localURL = String.Empty;
				foreach (OtherTitleBlueprint local_otherTitle in titles_fromLocal)
				{
					// IDs are compared after trimming and case-sensitively; if several local
					// entries share an ID, the last one decides.
					if (String.Compare(local_otherTitle.ID.Trim(), otherTitle.ID.Trim()) == 0) //same id !
					{
						localURL = local_otherTitle.ImageURL; //update it in local

						hasCorrectTexture = local_otherTitle.DoesTextureExist();
					}
				}


				if(hasCorrectTexture == false)
				{
					localURL = String.Empty;
					// Example: a title with ID abc and no icon on disk gets the path
					// persistentDataPath/TitleIcons/abc.png, and its remote imgUrl is queued for
					// download.
					this.AppendTextureToBeDownLoaded(otherTitle.ID, otherTitle.ImageURL, out localURL);
				}
				
				//we now have a blueprint of how we want to save it to disk in our new xml.
				OtherTitleBlueprint newLocal = new OtherTitleBlueprint() 
				{ 
					ID = otherTitle.ID, 
					ImageURL = localURL,
					LinkToStore_IOS = otherTitle.LinkToStore_IOS,
					LinkToStore_Android = otherTitle.LinkToStore_Android
				};
				
				titles_newLocal.Add(newLocal);
			}
			
			//build the new xml
			StringBuilder newXML = new StringBuilder();
			newXML.Append(String.Format(XML_FORMAT_BEGIN, System.DateTime.Now.ToString()));

			// The spotlight comes from the last stored spotlight data, not from the incoming
			// nodes.
			if (_spotLightData != null)
			{
				newXML.Append(_spotLightData.ToXML());
			}

			foreach(OtherTitleBlueprint title in titles_newLocal)
			{
				newXML.Append(String.Format(XML_FORMAT_ITEM, title.ToXML()));
			}
			newXML.Append(XML_FORMAT_END);
			
			//now that we have it as XmlDocument, we want to save it to the local machine with the good path
			_doc = new XmlDocument();
			// The in-memory document is replaced before saving, so it holds the new data even when
			// the save throws.
			_doc.LoadXml(newXML.ToString());
			try
			{
				_doc.Save(_xmlPath_local);
			}
			catch(Exception e)
			{
				string errMsg = "ERROR - SyncWithThese() => failed to save the local XML ! Message:\n" + e.Message;
				throw new Exception(errMsg);
			}
		}
		
		#endregion

		#region " Not For External Code "

		#region " Private Constructor "
		
		protected OtherTitlesIO()
		{
		}
		
		#endregion
		
		/// <summary>
		/// Builds the icon path from the title ID and queues a download only if no file exists at
		/// that path. The queue is keyed by remote URL, so a second title with the same image URL
		/// reuses the first title's local path instead of getting its own.
		/// </summary>
		private void AppendTextureToBeDownLoaded(string titleIdentifier, string imageUrl, out string localURL)
		{
			string _localURL = string.Format(OtherTitlesIO.FilePath_Local_TitleIconPNG, Application.persistentDataPath, titleIdentifier);
			localURL = _localURL;
			if(File.Exists(_localURL) == false)
			{
				//we can safely ignore this icon if we already have it in this queue, although the try add will fail, it won't crash
				if(imagesNeededForDownload.ContainsKey(imageUrl)) //we can't have multiple keys for the same download path, but if, it means them mean to go on the same title icon
				{
					// Example: if titles a and b share one imgUrl and a was queued first, b's item
					// also points at a.png.
					localURL = _localURL = imagesNeededForDownload[imageUrl];
				}
				else
				{
					imagesNeededForDownload.Add(imageUrl, _localURL);
				}
			}
		}
		
		/// <summary>
		/// Returns a parsed document, or null if the file can't be opened, read or parsed, and
		/// closes the stream and reader on every path. OpenOrCreate creates an empty file when none
		/// exists; that file then fails to parse and yields null.
		/// </summary>
		private XmlDocument TryLoadXML()
		{
			XmlDocument outt = new XmlDocument();
			FileStream fs = null;
			try
			{
				fs = File.Open(_xmlPath_local, FileMode.OpenOrCreate, FileAccess.ReadWrite);
			}
			catch(Exception e)
			{
				outt = null;
				if(fs != null)
				{
					fs.Close();
				}
				return null;
			}
			
			XmlReader reader = null;
			XmlReaderSettings readerSettings = null;
			try
			{
				readerSettings = new XmlReaderSettings();
				readerSettings.CheckCharacters = false;
				readerSettings.IgnoreWhitespace = true;
				readerSettings.IgnoreComments = true;
				reader = XmlReader.Create(fs);
				reader.MoveToContent();
			}
			catch(Exception e)
			{
				outt = null;
				if(reader != null)
				{
					reader.Close();
				}
				if(fs != null)
				{
					fs.Close();
				}
				return null;
			}
			
			try
			{
				outt.Load(reader);
			}
			catch(Exception e)
			{
				outt = null;
			}
			//always close the fs/reader !
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
				if(fs != null)
				{
					fs.Close();
				}
			}
			
			return (outt);
		}
		
		#region " Ignore These Methods In Release Compiles, For Optimization Purposes "
		
		/// <summary>
		/// Usefull for debugging. It outputs the given message to the Unity debug.
		/// It also gets ignored in release builds for optimization purposes !
		/// </summary>
		[Conditional("OTHER_TITLES_IO_DEBUG")]
		private static void LOG(string msg)
		{
			// Calls to this method are removed at compile time unless OTHER_TITLES_IO_DEBUG is
			// defined.
			UnityEngine.Debug.Log("OtherTitlesIO => " + msg);
		}
		#endregion
		
		#endregion
		
		#region " Instance "
		private static OtherTitlesIO _instance;
		#endregion
		
		#region " Private Data "
		
		private const String XML_FORMAT_BEGIN = "<Items lastUpdate=\"{0}\">";
		private const String XML_FORMAT_ITEM = "{0}\n\t";
		private const String XML_FORMAT_END = "</Items>";
		private const String FilePath_Local_TitleIconPNG = "{0}/TitleIcons/{1}.png";
		private const Int32 CACHED_IMG_ICON_WIDTH_HEIGHT = 128;
		
		/// <summary>
		/// We use this document to store the xml of our titles so we have the current data in memory.
		/// </summary>
		private XmlDocument _doc;
		private Boolean _hasLoaded = false;
		private static string _folderPath = string.Format("{0}/TitleIcons", Application.persistentDataPath).Trim();
		private static string _xmlPath_local = string.Format("{0}/titles.xml", _folderPath).Trim();
		/// <summary>
		/// Template written when no usable local XML exists; its name, shopUrl and text attributes
		/// are not read by FromXML.
		/// </summary>
		private static string _emptyXML = "<Items lastUpdate=\"" + System.DateTime.MinValue.ToString() + "\"><Item id=\"\" name=\"\" imgUrl=\"\" shopUrl=\"\" text=\"\"/></Items>";
		/// <summary>
		/// Timestamp from the local XML; LoadFromDisk resets it to MinValue before reading.
		/// </summary>
		public static System.DateTime localDataLastUpdated = new System.DateTime();
		/// <summary>
		/// Maps each remote icon URL to the local PNG path it should be saved to; being static, it
		/// outlasts any one load.
		/// </summary>
		private static Dictionary<string, string> imagesNeededForDownload = new Dictionary<string, string>(); //what images in this dictionary we need to download

		private static OtherTitles_Spotlight _spotLightData = null; //the data for showing a spotlight button if the player hasn't downloaded this one already
		#endregion
	}
}
