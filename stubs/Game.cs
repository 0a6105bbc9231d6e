// Stands in for the game: only the members that the mods and the example call.
using System;
using System.Collections.Generic;
using UnityEngine;

// The game creates the class on its own GameObject when the scene starts; once: the first time only.
public class KSPAddon : Attribute
{
    public enum Startup
    {
        MainMenu,
        SpaceCentre
    }

    public Startup startup;
    public bool once;

    public KSPAddon(Startup startup, bool once)
    {
        this.startup = startup;
        this.once = once;
    }
}

public class KSPModule : Attribute
{
    public string moduleName;

    public KSPModule(string moduleName)
    {
        this.moduleName = moduleName;
    }
}

public class KSPField : Attribute
{
    public bool isPersistant;
    public bool guiActive;
    public bool guiActiveEditor;
}

public class KSPEvent : Attribute
{
    public string guiName;
    public bool guiActive;
    public bool guiActiveEditor;
}

public enum ScenarioCreationOptions
{
    AddToAllGames
}

public enum GameScenes
{
    MAINMENU,
    SPACECENTER,
    EDITOR
}

// The game loads the scenario with each saved game in the scenes named.
public class KSPScenario : Attribute
{
    public ScenarioCreationOptions options;
    public GameScenes[] scenes;

    public KSPScenario(ScenarioCreationOptions options, params GameScenes[] scenes)
    {
        this.options = options;
        this.scenes = scenes;
    }
}

public static class HighLogic
{
    public static GameScenes LoadedScene;
}

public class PartModule : MonoBehaviour
{
    public enum StartState
    {
        Editor
    }

    public Part part
    {
        get { return GetComponent<Part>(); }
    }

    public virtual void OnAwake()
    {
    }

    public virtual void OnStart(StartState state)
    {
    }

    public virtual void OnLoad(ConfigNode node)
    {
    }

    public virtual void OnSave(ConfigNode node)
    {
    }
}

public class Part : MonoBehaviour
{
    public Transform FindModelTransform(string childName)
    {
        return gameObject.transform.FindBelow(childName);
    }
}

// Name = value pairs, as the game saves them.
public class ConfigNode
{
    readonly Dictionary<string, string> values = new Dictionary<string, string>();

    public void AddValue(string name, object value)
    {
        // A name that is already present is overwritten here, unlike the game's
        // ConfigNode.AddValue, which adds a second value under the same name, and GetValue then
        // returns the first.
        values[name] = value.ToString();
    }

    // The value of that name, or null.
    public string GetValue(string name)
    {
        string value;
        values.TryGetValue(name, out value);
        return value;
    }
}

public class ScenarioModule : MonoBehaviour
{
    public virtual void OnLoad(ConfigNode node)
    {
    }
}

public class EventVoid
{
    readonly List<Action> callbacks = new List<Action>();

    public void Add(Action callback)
    {
        callbacks.Add(callback);
    }

    public void Fire()
    {
        foreach (Action callback in callbacks)
        {
            callback();
        }
    }
}

public static class GameEvents
{
    public static EventVoid onGUIEditorToolbarReady = new EventVoid();
}

public class AvailablePart
{
    public string name;
    public Part partPrefab;
}

public static class PartLoader
{
    public static List<AvailablePart> LoadedPartsList = new List<AvailablePart>();
}

namespace KSP.UI.Screens
{
    // The editor's part list, in categories of subcategories that each show the parts passing a filter.
    public class PartCategorizer
    {
        public static PartCategorizer Instance;
        public List<Category> filters = new List<Category>();

        public class Button
        {
            public string categoryName;
        }

        public class Category
        {
            public Button button = new Button();
            public RUI.Icons.Selectable.Icon icon;
            public Func<AvailablePart, bool> filter;
            public List<Category> subcategories = new List<Category>();
        }

        public static void AddCustomSubcategoryFilter(Category category, string name, RUI.Icons.Selectable.Icon icon, Func<AvailablePart, bool> filter)
        {
            Category subcategory = new Category { icon = icon, filter = filter };
            subcategory.button.categoryName = name;
            category.subcategories.Add(subcategory);
        }
    }
}

namespace RUI.Icons.Selectable
{
    public class Icon
    {
        public string name;
        public Texture iconNormal;
        public Texture iconSelected;
        public bool simple;

        public Icon(string name, Texture iconNormal, Texture iconSelected, bool simple)
        {
            this.name = name;
            this.iconNormal = iconNormal;
            this.iconSelected = iconSelected;
            this.simple = simple;
        }
    }
}
