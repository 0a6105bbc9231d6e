/*
 * Runs the two mods through the Game helpers and checks what they leave behind: the loaded patch
 * textures, the quad's material and visibility, lines printed to the console, and the editor
 * subcategory. The constructor copies placeholder.png to two more files in the Patches folder
 * beside the assembly, and Dispose deletes them, so the patch manager finds those copies as well.
 * Logged captures everything an action writes to the console. Key gives the file name of a loaded
 * patch by its position in the manager's texture table.
 */
using System;
using System.IO;
using System.Linq;
using KSP.UI.Screens;
using MissionPatchManager;
using UDKLDFilterCategory;
using UnityEngine;
using Xunit;
using PatchManager = MissionPatchManager.MissionPatchManager;

// The mods keep static state, so these tests run one at a time, each with two patches added beside the DLL.
public class ModTests : IDisposable
{
    static readonly string patches = Path.Combine(AppContext.BaseDirectory, "Patches");
    static readonly string[] added = { Path.Combine(patches, "added_1.png"), Path.Combine(patches, "added_2.png") };

    public ModTests()
    {
        foreach (string file in added)
        {
            // Overwrite is true, so copies left by a run that never reached Dispose are replaced
            // and the copy does not throw.
            File.Copy(Path.Combine(patches, "placeholder.png"), file, true);
        }
    }

    public void Dispose()
    {
        foreach (string file in added)
        {
            File.Delete(file);
        }
    }

    static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            // Restoring in finally means an action that throws does not leave later output
            // captured.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    static string Key(int index)
    {
        // The position is the table's enumeration order, and the tests below treat it as the order
        // that Next and Previous step through.
        return Path.GetFileName(PatchManager.Textures.ElementAt(index).Key);
    }

    // The main menu, then a part in the editor.
    static PartModule[] StartedPart()
    {
        Logged(Game.MainMenu);
        PartModule[] modules = Game.BuildPart();
        // Start is wrapped in Logged only to keep what the modules print out of the test output.
        Logged(() => Game.Start(modules));
        return modules;
    }

    [Fact]
    public void MainMenuLoadsEveryPatchAndLogsTheEditorFilter()
    {
        string log = Logged(Game.MainMenu);
        Assert.Contains("MissionPatchManager: 3 mission patches successfully loaded.", log);
        // The file names are sorted on both sides, so every file in the folder, the two copies
        // included, must appear as a key.
        Assert.Equal(Directory.GetFiles(patches).Select(Path.GetFileName).OrderBy(f => f), PatchManager.Textures.Keys.Select(Path.GetFileName).OrderBy(f => f));
        // With three patches, the last index is 2.
        Assert.Equal(2, PatchManager.Instance.ReturnLastTextureIndex());
        Assert.Contains("UDKEditorFiler: Loaded.", log);
    }

    [Fact]
    public void MainMenuLoadsTheCategoryIconAndAMissingIconIsOnlyLogged()
    {
        // Starting from a 1-pixel texture means the width of 32 checked next can only come from
        // the main menu's loading.
        UDKLDTextureManager.CategoryIcon = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        Logged(Game.MainMenu);
        Assert.Equal(32, UDKLDTextureManager.CategoryIcon.width);
        Texture2D texture = new Texture2D(5, 5, TextureFormat.ARGB32, false);
        // The icon is looked for in the Patches folder, where it does not exist, so the call is
        // expected to log and leave the 5x5 texture as it was.
        string log = Logged(() => UDKLDTextureManager.LoadImageFromFile(ref texture, "UDKLD_Category_Icon.png", patches));
        Assert.Contains("Cannot find texture", log);
        Assert.Equal(5, texture.width);
    }

    [Fact]
    public void PartStartsWithTheFirstPatchAndLogsTheCategoryModule()
    {
        // The game compiles the prefab while loading, before the main menu.
        PatchManager.Instance = null;
        // The part is built and loaded while no manager instance exists, before the main menu
        // runs.
        foreach (PartModule module in Game.BuildPart())
        {
            module.OnLoad(new ConfigNode());
        }
        Logged(Game.MainMenu);
        PartModule[] modules = Game.BuildPart();
        Assert.Contains("UDKCategoryModule: Started.", Logged(() => Game.Start(modules)));
        Assert.Equal("patch " + Key(0) + ", shown", Game.Shown(modules));
    }

    [Fact]
    public void NextAndPreviousCycleThroughEveryPatchAndWrapAtBothEnds()
    {
        PartModule[] modules = StartedPart();
        // From patch 0, Next gives 1, then 2, then wraps to 0, and Previous wraps from 0 to 2,
        // then gives 1.
        foreach (var (button, index) in new[] { ("Next", 1), ("Next", 2), ("Next", 0), ("Previous", 2), ("Previous", 1) })
        {
            Assert.True(Game.Press(modules, "Select Patch [" + button + "]"));
            Assert.Equal("patch " + Key(index) + ", shown", Game.Shown(modules));
        }
    }

    [Fact]
    public void ToggleHidesThePatchAndReloadKeepsItHidden()
    {
        PartModule[] modules = StartedPart();
        // Previous from patch 0 wraps to index 2, the last patch.
        Game.Press(modules, "Select Patch [Previous]");
        Game.Press(modules, "Toggle Patch");
        Assert.Equal("patch " + Key(2) + ", hidden", Game.Shown(modules));
        PartModule[] loaded = null;
        // Save keeps only the persistent fields and whatever OnSave writes, and Load builds a
        // fresh part from them, so both the index and the hidden state must come through that
        // path.
        Logged(() => loaded = Game.Load(Game.Save(modules)));
        Assert.Equal("patch " + Key(2) + ", hidden", Game.Shown(loaded));
        Game.Press(loaded, "Toggle Patch");
        Assert.Equal("patch " + Key(2) + ", shown", Game.Shown(loaded));
    }

    [Fact]
    public void AnIndexOutOfRangeLeavesTheMaterialAsItWas()
    {
        PartModule[] modules = StartedPart();
        Transform quad = modules.OfType<PatchDecal>().First().textureQuadTransform;
        // Index 3 is one past the last of the three patches and -1 is before the first, so neither
        // call may replace patch 0, which Start applied.
        PatchManager.Instance.ApplyTexture(quad, 3);
        PatchManager.Instance.ApplyTexture(quad, -1);
        Assert.Same(PatchManager.Textures.ElementAt(0).Value, quad.GetComponent<MeshRenderer>().material.mainTexture);
    }

    // The filter is set up once, so the other scene, the name rule, a missing prefab and a second
    // load are walked through in one sequence.
    [Fact]
    public void SpaceCentreSetsUpTheReduxSubcategoryOnceForTheEditor()
    {
        Logged(Game.MainMenu);
        // The final assert keeps only the first and last of these names, leaving out the lowercase
        // name and the one without Redux.
        Game.LoadParts(new[] { "UDKLD_Truss_Redux", "UDKLD_Truss", "udkld_redux", "Redux_UDKLD" });
        // This part has no prefab, and it must neither be shown nor stop the filter.
        PartLoader.LoadedPartsList.Add(new AvailablePart { name = "UDKLD_Ghost_Redux" });
        // Starting the SpaceCentre add-ons and loading the scenario while the scene is EDITOR must
        // set up nothing, as the empty list checks.
        HighLogic.LoadedScene = GameScenes.EDITOR;
        Game.StartAddons(KSPAddon.Startup.SpaceCentre);
        new GameObject("Scenario").AddComponent<UDKLDFilterCategory.UDKLDFilterCategory>().OnLoad(new ConfigNode());
        Assert.Empty(Game.Editor().subcategories);
        Game.SpaceCentre();
        // LoadScenarios runs a second time here, after SpaceCentre has already run it, and Single
        // proves that the subcategory is still added only once.
        Game.LoadScenarios();
        PartCategorizer.Category subcategory = Assert.Single(Game.Editor().subcategories);
        Assert.Equal("Large Structural Components Redux", subcategory.button.categoryName);
        // The icon is the texture manager's own object, not a copy of it.
        Assert.Same(UDKLDTextureManager.CategoryIcon, subcategory.icon.iconNormal);
        Assert.Equal(new[] { "UDKLD_Truss_Redux", "Redux_UDKLD" }, Game.PartsShown(subcategory));
    }
}
