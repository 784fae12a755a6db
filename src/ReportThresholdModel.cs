/*
 * Serializable stat and currency thresholds; FromJsonOverwrite keeps these defaults for any field
 * the JSON leaves out.
 */
using System;

[Serializable]
public class ReportThresholdModel : ModelBase
{
	public int hpThreshold = 1000;
	public int damageThreshold = 1500;
	public int attackSpeedThreshold = 1500;
	public int attackRangeThreshold = 500;
	public int gemThreshold = 1000000;
	public int goldThreshold = 50000000;
}
