// Does the game's part: finds the mods' add-ons, walks them through the main menu, the space centre
// and the editor, and drives a part there from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using KSP.UI.Screens;
using MissionPatchManager;
using UnityEngine;
using PatchManager = MissionPatchManager.MissionPatchManager;

public static class Game
{
    // The classes of both mod assemblies, public or not.
    static readonly Type[] modTypes = new[] { typeof(PatchDecal), typeof(UDKLDFilterCategory.UDKLDStartup) }.SelectMany(t => t.Assembly.GetTypes()).ToArray();

    public static void Main(string[] args)
    {
        MainMenu();
        LoadParts(args);
        SpaceCentre();
        foreach (PartCategorizer.Category subcategory in Editor().subcategories)
        {
            Texture icon = subcategory.icon.iconNormal;
            Console.WriteLine("Filter by Function > " + subcategory.button.categoryName + " [icon " + icon.width + "x" + icon.height + "]: " + string.Join(", ", PartsShown(subcategory)));
        }
        PartModule[] modules = BuildPart();
        Start(modules);
        Console.WriteLine(Shown(modules));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Press(modules, line) ? Shown(modules) : "No button named " + line);
        }
        Console.WriteLine("Saved and loaded: " + Shown(Load(Save(modules))));
    }

    // Creates each add-on marked for that scene on its own GameObject.
    public static void StartAddons(KSPAddon.Startup startup)
    {
        foreach (Type type in modTypes.Where(t => t.GetCustomAttribute<KSPAddon>()?.startup == startup))
        {
            new GameObject(type.Name).AddComponent(type);
        }
    }

    public static void MainMenu()
    {
        HighLogic.LoadedScene = GameScenes.MAINMENU;
        StartAddons(KSPAddon.Startup.MainMenu);
    }

    // Each name becomes a part that the game has loaded, with a prefab.
    public static void LoadParts(IEnumerable<string> names)
    {
        foreach (string name in names)
        {
            PartLoader.LoadedPartsList.Add(new AvailablePart { name = name, partPrefab = new GameObject(name).AddComponent<Part>() });
        }
    }

    public static void SpaceCentre()
    {
        HighLogic.LoadedScene = GameScenes.SPACECENTER;
        StartAddons(KSPAddon.Startup.SpaceCentre);
        LoadScenarios();
    }

    // Loads each scenario listed for the scene, as a saved game loads there.
    public static void LoadScenarios()
    {
        foreach (Type type in modTypes.Where(t => t.GetCustomAttribute<KSPScenario>()?.scenes.Contains(HighLogic.LoadedScene) == true))
        {
            ((ScenarioModule)new GameObject(type.Name).AddComponent(type)).OnLoad(new ConfigNode());
        }
    }

    // Enters the editor, whose toolbar has the "Filter by Function" category, and returns that category.
    public static PartCategorizer.Category Editor()
    {
        HighLogic.LoadedScene = GameScenes.EDITOR;
        PartCategorizer.Category function = new PartCategorizer.Category();
        function.button.categoryName = "Filter by Function";
        PartCategorizer.Instance = new PartCategorizer();
        PartCategorizer.Instance.filters.Add(function);
        GameEvents.onGUIEditorToolbarReady.Fire();
        return function;
    }

    public static IEnumerable<string> PartsShown(PartCategorizer.Category subcategory)
    {
        return PartLoader.LoadedPartsList.Where(subcategory.filter).Select(p => p.name);
    }

    // A part whose model holds one quad, with the modules of its config's MODULE blocks, awake.
    public static PartModule[] BuildPart()
    {
        Part part = new GameObject("Part").AddComponent<Part>();
        GameObject quad = new GameObject("PatchQuad");
        quad.AddComponent<MeshRenderer>();
        quad.transform.SetParent(part.gameObject.transform);
        ConfigNode decal = new ConfigNode();
        decal.AddValue("name", "PatchDecal");
        decal.AddValue("textureQuadName", quad.name);
        ConfigNode category = new ConfigNode();
        category.AddValue("name", "UDKCategoryModule");
        PartModule[] modules = new[] { decal, category }.Select(block => SetFields((PartModule)part.gameObject.AddComponent(modTypes.First(t => t.Name == block.GetValue("name"))), block, false)).ToArray();
        foreach (PartModule module in modules)
        {
            module.OnAwake();
        }
        return modules;
    }

    public static void Start(PartModule[] modules)
    {
        foreach (PartModule module in modules)
        {
            module.OnStart(PartModule.StartState.Editor);
        }
    }

    // The [KSPField]s of the module, or only the persistent ones.
    static IEnumerable<FieldInfo> Fields(PartModule module, bool persistent)
    {
        return module.GetType().GetFields().Where(f => f.GetCustomAttribute<KSPField>() is KSPField field && (field.isPersistant || !persistent));
    }

    static PartModule SetFields(PartModule module, ConfigNode node, bool persistent)
    {
        foreach (FieldInfo field in Fields(module, persistent).Where(f => node.GetValue(f.Name) != null))
        {
            field.SetValue(module, Convert.ChangeType(node.GetValue(field.Name), field.FieldType));
        }
        return module;
    }

    // Saves the part as the game saves a vessel: a node a module, with its persistent fields.
    public static ConfigNode[] Save(PartModule[] modules)
    {
        return modules.Select(module =>
        {
            ConfigNode node = new ConfigNode();
            foreach (FieldInfo field in Fields(module, true))
            {
                node.AddValue(field.Name, field.GetValue(module));
            }
            module.OnSave(node);
            return node;
        }).ToArray();
    }

    // Builds the part anew from the saved nodes and starts it.
    public static PartModule[] Load(ConfigNode[] nodes)
    {
        PartModule[] modules = BuildPart();
        for (int i = 0; i < modules.Length; i++)
        {
            SetFields(modules[i], nodes[i], true).OnLoad(nodes[i]);
        }
        Start(modules);
        return modules;
    }

    // Presses the button of that name in the part's menu; false when there is none.
    public static bool Press(PartModule[] modules, string guiName)
    {
        foreach (PartModule module in modules)
        {
            MethodInfo method = module.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<KSPEvent>()?.guiName == guiName);
            if (method != null)
            {
                method.Invoke(module, null);
                return true;
            }
        }
        return false;
    }

    // The file name of the patch on the quad, or none, and whether the quad shows.
    public static string Shown(PartModule[] modules)
    {
        Transform quad = modules.OfType<PatchDecal>().First().textureQuadTransform;
        Texture texture = quad.GetComponent<MeshRenderer>().material.mainTexture;
        string key = PatchManager.Textures.FirstOrDefault(p => p.Value == texture).Key;
        return "patch " + (key == null ? "none" : Path.GetFileName(key)) + ", " + (quad.gameObject.activeSelf ? "shown" : "hidden");
    }
}
