using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using KSP.UI.Screens;

namespace UDKLDFilterCategory
{
    // Editor filter
    [KSPAddon (KSPAddon.Startup.SpaceCentre, true)]
    public class UDKLDEditorFilter : MonoBehaviour
    {
        // The Instance
        public static UDKLDEditorFilter Instance;

        // Filterd parts that are shown in the new part category
        static List<AvailablePart> availableParts = new List<AvailablePart>();

        // Used for checking if the editor needs to be initialized with the filters or if they were already added
        static bool hasInitializedPreviously = false;

        // Constructor
        public UDKLDEditorFilter()
        {
            // Only one instance should survive, because the add-on is created once and kept alive
            // across scenes.
            if (Instance != null)
            {
                Destroy(this);
            }
            Instance = this;
            // This keeps the filter object and its static part list alive after leaving the space
            // centre, so the editor callback can still reach it.
            DontDestroyOnLoad(this);
        }

        // Used for loading all of the parts needed for the custom filter category
        public void Initialize()
        {
            // Each saved-game load at the space centre calls this again. The flag makes sure the
            // toolbar callback is registered only once, so repeat loads never add a duplicate
            // subcategory.
            if (hasInitializedPreviously == false)
            {
                // The subcategory can only be added once the editor toolbar exists, so it is built
                // from this event and not here.
                GameEvents.onGUIEditorToolbarReady.Add(
                CreateCategory);

                // The list is rebuilt from scratch so that no stale entries remain.
                availableParts.Clear();

                // Adds all needed parts to the filter
                foreach (AvailablePart ap in PartLoader.LoadedPartsList)
                {
                    // Entries without a prefab are skipped because they cannot be placed in the
                    // editor.
                    if (!ap.partPrefab)
                    {
                        continue;
                    }
                    // Both substrings must appear, and the match is case-sensitive. For example,
                    // "UDKLD_Truss_Redux" is shown, but "UDKLD_Truss" and "udkld_redux" are not.
                    if (ap.name.Contains("UDKLD") && ap.name.Contains("Redux"))
                    {
                        availableParts.Add(ap);
                    }
                }
                hasInitializedPreviously = true;
            }
        }

        // The actual editor filter
        private bool EditorItemsFilter(AvailablePart availablePart)
        {
            // If the part is in the list then return true which shows the part. If not, all other parts will be hidden
            if (availableParts.Contains(availablePart))
            {
                // The list lookup is linear and runs for every part each time the editor evaluates
                // this filter.
                return true;
            }
            // Always return false for all other parts so that all other parts are filtered out
            return false;
        }

        // Puts the custom filter into the editor's filter category. From there it can become re-sized, moved, pinned, etc.
        public void CreateCategory()
        {
            // Icon for category button
            RUI.Icons.Selectable.Icon icon = new RUI.Icons.Selectable.Icon("UDKLDEditor", UDKLDTextureManager.CategoryIcon, UDKLDTextureManager.CategoryIcon, true);

            // Gets "Filter by Function" Category
            PartCategorizer.Category functionCategory = PartCategorizer.Instance.filters.Find(c => c.button.categoryName == "Filter by Function");

            // Create actual kerbal subcategory
            PartCategorizer.AddCustomSubcategoryFilter(functionCategory, "Large Structural Components Redux", icon, p => EditorItemsFilter(p));
        }
    }

    // Startup class
    [KSPAddon(KSPAddon.Startup.MainMenu, true)]
    public class UDKLDStartup : MonoBehaviour
    {
        // Called on startup
        public void Start()
        {
            // Loads all of the UDKLD Misc textures from disk
            UDKLDTextureManager.LoadAssets();
        }
    }

    // Scenario module for activating the editor filter
    [KSPScenario(ScenarioCreationOptions.AddToAllGames, GameScenes.SPACECENTER)]
    public class UDKLDFilterCategory : ScenarioModule
    {
        // Called when the Scenario is loaded
        public override void OnLoad(ConfigNode gameNode)
        {
            // The base loader runs first so the scenario's own state is read before the filter is
            // prepared.
            base.OnLoad(gameNode);

            // Initializes the custom filter
            if (HighLogic.LoadedScene == GameScenes.SPACECENTER)
            {
                // This depends on the space-centre add-on having already set Instance.
                UDKLDEditorFilter.Instance.Initialize();
            }
        }
    }

    // KSP class for the texture manager
    public static class UDKLDTextureManager
    {
        // Textures to be loaded
        public static Texture2D CategoryIcon = new Texture2D(32, 32, TextureFormat.ARGB32, false);

        // File paths
        public static string CategoryIconPath = System.IO.Path.Combine(AssemblyFolder, "PluginData").Replace("\\", "/");

        // Loads all of the UDKLD Misc textures
        public static void LoadAssets()
        {
            // A failure here is only logged. The icon then stays the blank 32x32 texture it was
            // created as.
            try
            {
                // Category icon
                LoadImageFromFile(ref CategoryIcon, "UDKLD_Category_Icon.png", CategoryIconPath);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        // Loads a PNG file into the supplied Texture2D
        public static void LoadImageFromFile(ref Texture2D loadedTexture, string fileName, string folderPath)
        {
            try
            {
                // A forward slash is used to join the path, matching the folder path in which
                // backslashes were already replaced.
                string path = string.Format("{0}/{1}", folderPath, fileName);
                // Looks for the PNG file
                if (File.Exists(path))
                {
                    // Loads the file into the given Texture2D
                    try
                    {
                        // LoadImage replaces the texture's contents and resizes it to the PNG's
                        // own dimensions, so the 32x32 starting size does not limit the icon.
                        loadedTexture.LoadImage(File.ReadAllBytes(path));
                    }
                    catch (Exception ex)
                    {
                         Debug.Log(ex.Message);
                    }
                }
                else
                {
                    Debug.Log(string.Format("UDKLDFilterCategory: Cannot find texture [UDKLD_Category_Icon.png] at path [{0}].", path));
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        // Name of the assembly at runtime
        public static string AssemblyName { get { return Assembly.GetExecutingAssembly().GetName().Name; } }
        // Assembly file path
        public static string AssemblyLocation { get { return Assembly.GetExecutingAssembly().Location.Replace("\\", "/"); } }

        // The folder that this assembly is located in
        // AssemblyFolder = .../GameData/UDKLD_FilterCategory
        public static string AssemblyFolder { get { return Path.GetDirectoryName(AssemblyLocation).Replace("\\", "/"); } }
    }
}
