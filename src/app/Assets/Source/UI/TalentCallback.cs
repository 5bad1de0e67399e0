/// <summary>
/// Callback that is handed one unit talent.
/// </summary>
public delegate void TalentCallback(IUnitTalent talent);
