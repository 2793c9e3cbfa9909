using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

// The game's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataTests
{
    // A new save file in a folder of its own, and the game's scene loaded on it.
    public static Host Start(object saved = null)
    {
        DataController.FILE_PATH = Path.Combine(Directory.CreateTempSubdirectory().FullName, "save.sav");
        if (saved != null)
            using (var file = File.Create(DataController.FILE_PATH))
                new BinaryFormatter().Serialize(file, saved);
        return new Host();
    }

    [Fact]
    public void SavedDataLoadsBackAndAnotherTypeLoadsTheDefaults()
    {
        Host host = Start(new List<int> { 1 });
        Assert.Same(host.game.defaultSaveData, DataController.loadSaveData());

        var data = new LevelSaveData { saveData = { new SaveData(1, false, 2), new SaveData(2, true, 0) } };
        DataController.saveLevelData(data);
        LevelSaveData loaded = DataController.loadSaveData();
        Assert.Equal(new[] { (1, false, 2), (2, true, 0) }, loaded.saveData.ConvertAll(s => (s.levelIndex, s.locked, s.stars)));
    }
}
