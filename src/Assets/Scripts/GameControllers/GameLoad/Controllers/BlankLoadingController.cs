/// <summary>
/// Loading controller that adds nothing to the GameLoadController base behaviour.
/// </summary>
public class BlankLoadingController : GameLoadController {
    public BlankLoadingController() {
    }
}
