/*
 * Loads the shipped data through GameData's step-by-step loader and checks record counts, fallback
 * to the default record, and loaded assets. It also checks Controls key bindings across frames
 * driven by Engine.Keys and Engine.RunFrame, and comment stripping in IO.
 */
using System.Collections.Generic;
using System.Linq;
using FrigateFramework;
using UnityEngine;
using Xunit;

/// <summary>
/// FrigateFramework through the shipped GameData/ and UserData/.
/// </summary>
public class FrameworkTests {
    /// <summary>
    /// Steps the loader until GameData.LoadingDone, recording each step as "label current/max".
    /// Asserting MoveNext makes a loader that stops before it is done fail the test instead of
    /// looping.
    /// </summary>
    static List<string> Load() {
        var loader = GameData.GetLoader();
        var steps = new List<string>();
        while (!GameData.LoadingDone) {
            Assert.True(loader.MoveNext());
            steps.Add(loader.Current.String + " " + loader.Current.Current + "/" + loader.Current.Max);
        }
        return steps;
    }

    [Fact]
    public void LoaderReadsOneFileAStepWithAStableHash() {
        // Four data types give four steps plus a final "Done 4/4". A second load yields five steps
        // again and keeps the same hash.
        Assert.Equal(new[] { "Character 1/4", "MapElement 2/4", "Music 3/4", "SoundEffect 4/4", "Done 4/4" }, Load());
        var hash = GameData.Hash;
        Assert.NotEqual(0, hash);
        Assert.Equal(5, Load().Count);
        Assert.Equal(hash, GameData.Hash);
        Assert.Equal(4, GameData.GetType("Character").Length);
        Assert.Empty(GameData.GetType("Nothing"));
    }

    [Fact]
    public void RecordsFallBackToDefaultAndLoadAssets() {
        Load();
        var music = GameData.GetType("Music");
        var calm = music.Single(m => m.ClassName == "Calm");
        Assert.Equal("default", music[0].ClassName);
        Assert.Equal(0.8f, music.Single(m => m.ClassName == "Shanty").Get<float>("Volume"));
        Assert.Equal(1f, calm.Get<float>("Volume"));
        Assert.Equal("", calm.Get<string>("Link"));
        Assert.Equal(2f, calm.Get<AudioClip>("Sound").length, 3);

        var rock = GameData.GetType("MapElement").Single(e => e.ClassName == "Rock");
        Assert.Equal(3, rock.Get<int>("SpawnWeight"));
        Assert.Equal(0f, rock.Get<float>("ColliderSize"));
        Assert.Equal(256, rock.Get<Sprite>("WorldSprite").texture.width);
    }

    [Fact]
    public void ControlsFollowTheBindings() {
        Controls.Load();
        Engine.Keys.Clear();
        Engine.RunFrame();
        Engine.Keys.Add(KeyCode.E);
        // E was added after the frame ran, so in this frame Use reads as held and newly pressed.
        // After the next frame, with E removed, it reads as newly released only.
        Assert.True(Controls.CheckKey("Use") && Controls.CheckKeyDown("Use") && !Controls.CheckKeyUp("Use"));
        Assert.False(Controls.CheckKey("Left") || Controls.CheckKey("Fly"));
        Engine.RunFrame();
        Engine.Keys.Remove(KeyCode.E);
        Assert.True(Controls.CheckKeyUp("Use") && !Controls.CheckKeyDown("Use") && !Controls.CheckKey("Use"));
    }

    [Fact]
    public void RemoveCommentsStripsToTheLineEnd() {
        // Each // comment is cut up to its newline, which stays: "a // x\nb//y" becomes "a \nb".
        Assert.Equal("a \nb", IO.RemoveComments("a // x\nb//y"));
    }
}
