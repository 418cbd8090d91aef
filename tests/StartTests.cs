/*
 * Checks that starting on desktop in exploration reaches the main scene, build index 1, with the
 * timeline slider on 6 and no logged errors.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void DesktopExplorationReachesTheMainScene()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            Assert.Equal(1, s.Get(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex));
            Assert.Contains("Desktop Canvas/Menus/Time Travel Menu/Timeline: value=6", s.Run("show Desktop Canvas/Menus"));
            Assert.Equal("", s.Errors);
        }
    }
}
