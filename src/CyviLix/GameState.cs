/*
 * States that Menu.Update and Menu.Draw branch on through Game1.State, numbered from PreTitle = 0.
 */
namespace CyviLix
{
    public enum GameState
    {
        PreTitle = 0,
        Title,
        ChooseDifficulty,
        ChooseAirport,
        Quit,
        Playing,
        GameOver,
        ShowHighScores,
        DiskIO,
        Dynamic,
        Settings,
        Paused,
    }
}
