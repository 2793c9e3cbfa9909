/*
 * Tests the rules that play rests on. Save files load back through DataController, while other
 * files fall back to the default data and a missing file gives null. On level 1 it checks tile
 * lookup by position and by direction, and it checks the star count for the switches used. It also
 * checks that event listeners run in registration order and that MaterialFactory keeps one
 * material for each shader. Tests that need a level or a save file set them up through
 * GameTests.Start or Play, which set the static save path first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CustomEvents;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;
using EventType = CustomEvents.EventType;

/// <summary>
/// The rules that play rests on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void SaveDataLoadsBackAndOtherFilesFallBack()
    {
        // A file holding a List<int> is not a save, so loading returns the default save object
        // itself.
        Host host = GameTests.Start(new List<int> { 1 });
        Assert.Same(host.game.defaultSaveData, DataController.loadSaveData());

        DataController.saveLevelData(new LevelSaveData { saveData = { new SaveData(1, false, 2), new SaveData(2, true, 0) } });
        LevelSaveData loaded = DataController.loadSaveData();
        Assert.Equal(new[] { (1, false, 2), (2, true, 0) }, loaded.saveData.ConvertAll(s => (s.levelIndex, s.locked, s.stars)));

        File.Delete(DataController.FILE_PATH);
        // A missing file gives null, unlike an unreadable one.
        Assert.Null(DataController.loadSaveData());
    }

    [Fact]
    public void TileLookupsAndCurves()
    {
        GameTests.Play(1);
        Level level = GameManager.level;
        Tile main = level.tiles[0, 1], curve = level.tiles[1, 1];
        // The same point near the border gives [1, 1] when the flag is false and [0, 1] when it is
        // true.
        Assert.Same(curve, level.getTileFromPosition(new Vector3(4.9f, 0, 5), false));
        Assert.Same(main, level.getTileFromPosition(new Vector3(4.9f, 0, 5), true));
        // Points to the left of the grid or past its far edge give null.
        Assert.Null(level.getTileFromPosition(new Vector3(-2.6f, 0, 5), false));
        Assert.Null(level.getTileFromPosition(new Vector3(15, 0, 5), false));

        Assert.Same(curve, level.getNextTile(main, Vector3.right));
        Assert.Null(level.getNextTile(main, Vector3.left));
        // The curve joins south and west: a train from the west turns south, onto empty ground.
        Assert.Null(level.getNextTile(curve, Vector3.right));
        Assert.Null(level.getNextTile(curve, Vector3.back));
        Assert.Same(main, level.getNextTile(curve, Vector3.forward));
        Assert.Same(main, curve.track.GetComponent<Interactable>().getNextTile(Vector3.forward));
    }

    [Fact]
    public void StarsFollowTheSwitchesUsed()
    {
        var level = new Level { switchCount = { 3, 2, 1 } };
        // Traced: 0 or 1 switches give 3 stars, 2 give 2, 3 give 1, and 4 give 0.
        Assert.Equal(new[] { 3, 3, 2, 1, 0 }, new[] { 0, 1, 2, 3, 4 }.Select(level.getStarCount));
    }

    [Fact]
    public void ListenersRunInOrderUntilUnregistered()
    {
        var ran = new List<int>();
        Action first = () => ran.Add(1), second = () => ran.Add(2);
        EventManager.registerEventListener(EventType.PauseGame, first);
        EventManager.registerEventListener(EventType.PauseGame, second);
        EventManager.triggerEvent(EventType.PauseGame);
        EventManager.unregisterEventListener(EventType.PauseGame, first);
        EventManager.triggerEvent(EventType.PauseGame);
        // The listeners are unregistered so that none stays in the static manager for later tests.
        EventManager.unregisterEventListener(EventType.PauseGame, second);
        Assert.Equal(new[] { 1, 2, 2 }, ran);
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialAShader()
    {
        // Shader.Find sees only loaded shaders, and Get throws for a name that was never loaded.
        Shader.Load("Hidden/Post FX/Bloom");
        var factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", bloom.name);
        Assert.Same(Shader.Find("Hidden/Post FX/Bloom"), bloom.shader);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Missing"));
        factory.Dispose();
        // Dispose destroys the material. After the engine step, the destroyed material compares
        // equal to null.
        Engine.Step();
        Assert.True(bloom == null);
    }
}
