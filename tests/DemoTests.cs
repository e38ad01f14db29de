using Xunit;

public class DemoTests
{
    [Fact]
    public void AddButtonCountsClicksAndTheCheckboxDoublesThem()
    {
        Play.Start("UISystemDemo");
        Play.Do("wait 0.1", "click Stats_ButtonAdd", "click Stats_ButtonAdd", "wait 0.1");
        Assert.Contains("Heart_LevelText [300,100 200x80] \"2\"", Play.Screen());
        Play.Do("click Demo_Checkbox", "click Stats_ButtonAdd", "wait 0.1");
        Assert.Contains("Heart_LevelText [300,100 200x80] \"4\"", Play.Screen());
    }
}
