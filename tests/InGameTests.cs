using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Calls into the running game, in this process.</summary>
[Collection("engine")]
public class InGameTests
{
    static InGameTests()
    {
        Directory.SetCurrentDirectory(PlayerRun.root);
        Application.persistentDataPath = PlayerRun.NewDir();
        Program.Load();
    }

    static GameObject Child(Component c, string name) => c.GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject;

    [Fact]
    public void TheInputDialogHandsOnTheTypedTextOrNothing()
    {
        string got = "none";
        InputDialog.Show("Your name?", s => got = s);
        EngineHost.Run(.1f);
        var dialog = Object.FindObjectOfType<InputDialog>();
        Assert.Equal("Your name?", Child(dialog, "InfoText").GetComponent<TextMeshProUGUI>().text);
        var field = dialog.GetComponentInChildren<TMP_InputField>();
        Assert.Equal("", field.text);
        field.text = "Ada";
        EngineHost.Click(Child(dialog, "ButtonOk"));
        EngineHost.Run(.1f);
        Assert.Equal("Ada", got);
        Assert.False(Object.FindObjectOfType<InputDialog>());

        InputDialog.Show("Again?", s => got = s);
        EngineHost.Run(.1f);
        dialog = Object.FindObjectOfType<InputDialog>();
        Assert.Equal("", dialog.GetComponentInChildren<TMP_InputField>().text);
        EngineHost.Click(Child(dialog, "ButtonCancel"));
        Assert.Null(got);
    }

    [Fact]
    public void GraphicAlternativesSwitchTheArtOfEveryScreen()
    {
        var templates = ScreenPrefabManager.instance;
        var background = templates.GetComponentsInChildren<AlterableScreenImage>(true).First();
        var before = background.sprite;
        GameControl.SetGraphicAlternative(GraphicAlternative.AltB);
        Assert.NotSame(before, background.sprite);
        Assert.All(templates.GetComponentsInChildren<FoodItem>(true), fi =>
        {
            Assert.Same(fi.spriteInfos[1].sprite, fi.image.sprite);
            Assert.False(fi.GetComponent<DropShadow>().enabled);
        });
        Assert.All(templates.GetComponentsInChildren<Activity>(true), a => Assert.Same(a.sprites[1], a.image.sprite));

        var game = ScreenPrefabManager.CreateInstance<FoodSorter>();
        Assert.All(game.GetComponentsInChildren<FoodItem>(true), fi => Assert.Equal(GraphicAlternative.AltB, fi.graphicAlternative));
        game.Close();
        EngineHost.Step();

        GameControl.SetGraphicAlternative(GraphicAlternative.AltA);
        Assert.All(templates.GetComponentsInChildren<FoodItem>(true), fi => Assert.True(fi.GetComponent<DropShadow>().enabled));
    }
}
