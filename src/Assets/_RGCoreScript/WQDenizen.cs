/// <summary>
/// Denizen kinds, with eWQDenizenFirst and eWQDenizenLast bounding the four real kinds and None at
/// zero.
/// </summary>
public enum WQDenizen
{
	eWQDenizenNone = 0,

	eWQDenizenFirst = 1,
	eWQDenizenOrcsGoblins,
	eWQDenizenSkaven,
	eWQDenizenSkeletonsNecromancer,
	eWQDenizenZombiesVampires,

	eWQDenizenLast
}
