// indexes into GameSettings' quality table
public enum LODQuality
{
	eLODDynamicSpecularUnitLights = 4,
	eLODScaleFactorDungeon = 6,
	eLODScaleFactorMap = 7
}
