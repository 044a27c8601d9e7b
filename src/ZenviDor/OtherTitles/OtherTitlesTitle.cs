/*
 * Builds one menu entry from a blueprint. It instantiates the OtherTitlesItem prefab from
 * Resources and loads the file at ImageURL into a texture on the Icon child. It then writes the
 * trimmed ID into the Text child's TextMesh and sets the prefab's BrowserOpener URL to the current
 * platform's shop link. A missing child or component logs an error and ends construction early,
 * leaving the later steps undone. SetParentAndPosition then places the entry under a parent at a
 * local offset.
 */
using UnityEngine;
using System.IO;
using System;


namespace ZenviDor.OtherTitles
{
    public class OtherTitlesTitle
    {
        public GameObject gameObject;
        private OtherTitleBlueprint bluePrint;
        private Texture2D texture;
        [HideInInspector]
        public Texture2D Texture
        {
            get{ return texture;}
        }
        public string ID
        {
            get{ return bluePrint.ID;}
        }

        private GameObject icon;
        private TextMesh text;
        private Transform iconTransform;

        private BrowserOpener browserOpener;

        public OtherTitlesTitle(OtherTitleBlueprint bp, bool inactive = false)
        {
            bluePrint = bp;

            // Create prefab
            gameObject = UnityEngine.Object.Instantiate(Resources.Load("OtherTitlesItem")) as GameObject;
            
            // If the loaded asset is not a GameObject, gameObject is null; nothing else is set,
            // and SetParentAndPosition does nothing.
            if(gameObject == null)
            {
                return;
            }

            // Assign it some references
            iconTransform = gameObject.transform.Find("Icon");
            if(iconTransform == null)
            {
                Debug.LogError("Failed find child named \"Icon\" in \"OtherTitlesItem\"-prefab !");
                return;
            }
            icon = iconTransform.gameObject;
                        

            // Create the texture            
            string path = bluePrint.ImageURL;
			bool allok = true;
            // Starts as an empty array so that data is defined even when opening the file fails.
            byte[] data = new byte[0];

            Stream stream = null;
            try
            {
                stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                data = new byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);
            }
            catch(Exception e)
            {
				allok = false;
                Debug.LogError(string.Format("Error in OtherTitlesTitle:Ctor, Failed to open image at \"{0}\" ! Message:\n{1}", path, e.Message));
            }
            finally
            {
                if(stream != null)
                    stream.Close();
            }
            
			// When the file cannot be read, the entry keeps no texture and its icon is left as the
			// prefab has it.
			if(allok)
			{
				// LoadImage replaces the 128 by 128 size with the image's own dimensions.
				this.texture = new Texture2D(128, 128, TextureFormat.RGBA32, false);
				texture.LoadImage(data);
				if(icon != null)
				{
					// Reading renderer.material gives this renderer its own material copy, so each
					// entry shows its own icon.
					icon.renderer.material.SetTexture("_MainTex", texture);
					icon.SetActiveRecursively(true);
				}
			}



            // Then the text
            Transform textTransform = gameObject.transform.Find("Text");
            if(textTransform == null)
            {
                Debug.LogError("Failed find child named \"Text\" in \"OtherTitlesItem\"-prefab !");
                return;
            }
            text = textTransform.gameObject.GetComponent<TextMesh>();
            if(text == null)
            {
                Debug.LogError("Child named \"Text\" did not contain TextMesh-component !");
                return;
            }
            text.text = bluePrint.ID.Trim();


            // Browser opener logic
            browserOpener = gameObject.GetComponent<BrowserOpener>();
            
            if(browserOpener == null)
            {
                Debug.LogError("Prefab has no BrowserOpener-component !");
                return;
            }
            browserOpener.URL = bluePrint.GetShopURLForCurrentPlattform();
            
            // The early returns above skip this step, so an entry that failed partway stays active
            // even when inactive was requested.
            if(inactive)
            {
                gameObject.SetActiveRecursively(false);
            }
        }
        
        public void SetParentAndPosition(Transform parent, Vector3 position)
        {
            if(gameObject == null)
            {
                return;
            }
            
            Transform goT = gameObject.transform;
            Vector3 zero = Vector3.zero;
            // The entry ends up at the given position relative to the parent, because
            // localPosition is set after parenting.
            gameObject.transform.localPosition = zero;
			goT.position = zero;
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = position;
        }
    }
}
