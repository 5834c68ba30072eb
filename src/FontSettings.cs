using UnityEngine;

public class FontSettings : BuildSettings<FontSettings>
{
	[SerializeField]
	protected FontMetrics[] m_metrics = new FontMetrics[0];

	// The metrics set for that font and style, else those for the font in any style, else null.
	public static FontMetrics GetMetrics(Font font, FontStyle style)
	{
		FontMetrics anyStyle = null;
		foreach (FontMetrics metrics in Instance.m_metrics)
		{
			if (metrics == null || metrics.Font != font)
			{
				continue;
			}
			if (metrics.Style == style)
			{
				return metrics;
			}
			if (anyStyle == null || metrics.Style == FontStyle.Normal)
			{
				anyStyle = metrics;
			}
		}
		return anyStyle;
	}
}
