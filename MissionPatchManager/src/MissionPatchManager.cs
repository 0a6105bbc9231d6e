/*
 * Loads every file in the Patches folder beside the assembly into a static name-to-texture
 * dictionary when the main menu starts, and lets parts put one of those textures on a mesh by its
 * position in that dictionary. Awake registers the instance, keeps it across scenes and loads the
 * textures; ApplyTexture and ReturnLastTextureIndex read the same dictionary afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using UnityEngine;
using KSP.UI;
using KSP.UI.Screens;

namespace MissionPatchManager
{
    [KSPAddon(KSPAddon.Startup.MainMenu, true)]
	public class MissionPatchManager : MonoBehaviour
	{
		public static MissionPatchManager Instance;
		public static Dictionary<string, Texture2D> Textures = new Dictionary<string, Texture2D>();
		
		public void Awake()
		{
            if (Instance != null)
            {
                Destroy(this);
            }
            Instance = this;
            DontDestroyOnLoad(this);
            LoadTextures();
		}

		public void LoadTextures()
		{
			string assemblyLocation = Assembly.GetExecutingAssembly().Location.Replace(@"\", "/");
			string dirLocation = Path.GetDirectoryName(assemblyLocation).Replace(@"\", "/");
			string texturesLocation = Path.Combine(dirLocation, "Patches").Replace(@"\", "/");

			// Clearing first lets a repeat call replace the set instead of Add throwing on names
			// already present.
			Textures.Clear();

			foreach (var file in Directory.GetFiles(texturesLocation))
			{
				var textureName = file.Replace(texturesLocation + @"\", "");
				// LoadImage replaces this starting size with the image file's own dimensions.
				var tex = new Texture2D(256, 160, TextureFormat.ARGB32, false);
				tex.LoadImage(File.ReadAllBytes(file));
				Textures.Add(textureName, tex);
			}

			Debug.Log("MissionPatchManager: " + Textures.Count + " mission patches successfully loaded.");
		}

        public void ApplyTexture(Transform patchTransform, int textureIndex)
        {
            // An index out of range, including any index when no patches loaded, leaves the
            // material unchanged.
            if (textureIndex < 0 || textureIndex >= Textures.Count)
                return;

            var textureName = Textures.ElementAt(textureIndex).Key;

            if (textureName != null)
            {
                patchTransform.GetComponent<MeshRenderer>().material.mainTexture = Textures.ElementAt(textureIndex).Value;
            }
        }

        /// <summary>
        /// Returns the highest valid index: with 5 patches this is 4, and with none
        /// it is -1.
        /// </summary>
        public int ReturnLastTextureIndex()
        {
            return (Textures.Count() - 1);
        }
    }
}
