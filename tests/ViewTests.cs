using System.IO;
using Xunit;

public class ViewTests
{
    [Fact]
    public void SaveNameIsCleanedOfPathCharacters()
    {
        using var run = new GameRun().RandomWorld(10, 0);
        run.Do("key escape", "click PauseManager.save", "type ModalInputPanel._inputField My/Save:One");
        Assert.True(File.Exists(run.File("Saves", "MySaveOne", "Save.aoc")));
    }
}
