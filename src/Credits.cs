/*
 * Plays an end-credits sequence: a coroutine walks the static m_credits table one block at a time,
 * fading each block in, holding it, fading it out, and then loading m_exitToLevel. Blocks end at
 * b-flagged entries, and FindNextStop moves m_startIndex and m_stopIndex on to the next block. The
 * coroutine only writes the shared timing fields and fade flags. OnGUI reads them every frame and
 * draws entries m_startIndex through m_stopIndex - 1 with the matching alpha and vertical offset.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("GUI/Credits")]
public class Credits : MonoBehaviour
{
	public string m_exitToLevel;

	public float m_baseDelay;
	public float m_perNameDelay;
	public float m_betweenEntryDelay;
	
	public GUISkin m_skin;
	public string m_headingStyle;
	public string m_nameStyle;
	public float m_fadeTime;
	public float m_fadeOffset;
    public StateBool m_showSpoilerCreditsVar;
    public OptionBool m_showCESubtitleVar;
	public float m_initialWait;
	
	protected bool m_transitioning = false;
	
	
	/// <summary>
	/// A plain string is a name line. An entry with a tab splits into flags and text: h uses the
	/// heading style, l passes the text through LocalText.Get, c and s mark entries that can be
	/// hidden, and b ends a block. An empty string draws an empty name line.
	/// </summary>
	public static string[] m_credits = new string[]
	{
		"hl\tEmpress of the Deep 3",
		"l\tLegacy of the Phoenix",
		"cl\tCollector's Edition",
		"b\t",
		
		"Northgate Studio",
		"b\t",

		"hl\tExecutive Producers",
		"Walter Brennick",
		"Nora Feldmark",
		"b\t",
		
		"hl\tLead Developer",
		"Peter Halvorsen",
		"b\t",
		
		"hl\tTechnical Lead",
		"Simon Aldergrove",
		"b\t",
		
		"hl\tProgrammers",
		"Simon Aldergrove",
		"Lionel Farrow",
		"Oscar Penwright ",
		"Peter Halvorsen",
		"b\t",
		
        "hl\tWriters",
		"Walter Brennick",
		"Nora Feldmark",
		"Peter Halvorsen",
		"Oscar Penwright",
		"Hugh Maddock",
		"Felix Orlanne",
		"Iris Whitcombe",
        "Ned Ashby",
        "b\t",
		
		"hl\tArt 2d",
		"Carl Trevelyan",
		"Nora Feldmark",
		"Peter Halvorsen",
		"Iris Whitcombe",
		"b\t",
		
		"hl\tArt 3d",
		"Felix Orlane",
		"Rupert Dalloway",
		"Iris Whitcombe",
        "Victor Hale",
        "Hugh Maddock",
        "Carl Trevelyan",
        "Walter Brennick",
		"b\t",
		
		"hl\tVoices",
		"Mabel Fairbourne",
		"Walter Brennick",
		"Peter Halvorsen",
		"Roy Castellan",
		"Iris Whitcombe",
		"b\t",
		
		"hl\tOriginal Music",
		"Roy Castellan",
		"",
		"b\t",
		
	    "hl\tTesting",
		"Ada Pemberton",
		"Theo Feldmark Brennick",
		"Gus Ferrand",
		"Edna Morrow",
		"Alma Morrow",
		"Vera Lindqvist",
		"Clara Feldmark",
		"b\t",
		
	    "hl\tTesting",
		"Otis Rendell",
		"Miles Corrigan",
		"Carl Trevelyan",
		"Fay Rowntree Trevelyan",
		"Hazel Ashby",
		"Greta Pemberton",
		"Hugh Maddock",
		"Ivan Stroud",
		"b\t",
		
	    "hl\tTesting",
		"June Ashby",
		"Dale Winslow",
        "Lena Oakhurst",
        "Tess Varga",
        "Bruce Hale",
        "Olive Quennell",
        "Theo Brennick",
		"b\t",
		
	    "hl\tTesting",
		"Frank Delmore",
		"Pearl Ingram",
		"Miles Corrigan",
		"Reid Talbot",
		"Glen Sorensen",
		"Victor Hale",
		"Nina Voskuijl",
		"b\t",
		
		"hl\tTesting",
		"Emil Garside",
		"Maeve Ludlow",
		"Angus Tremaine",
		"",
		"",
		"",
		"",
		"b\t",
		
		"hl\tSpecial Thanks",
		"Leo Feldmark",
		"Boris Halloran",
		"Arthur Kettering",
		"Rosa Mendel",
		"",
		"l\tMr. Pickering (for the coffee)",
	};
	
	/// <summary>
	/// The current block is the half-open range from m_startIndex to m_stopIndex, which points at
	/// the block's b entry or at m_credits.Length.
	/// </summary>
	protected int m_startIndex;
	protected int m_stopIndex;
	
	/// <summary>
	/// InverseLerp clamps, so once Time.time passes m_endTime the fade stays at its finished value.
	/// </summary>
	protected float m_startTime;
	protected float m_endTime;
	protected bool m_fadeIn;
	protected bool m_fadeOut;
	
	
	protected void Start()
	{
		StartCoroutine(ShowCredits());
	}
	
	protected IEnumerator ShowCredits()
	{
		yield return(new WaitForSeconds(m_initialWait));
		
		// Starting both at -1 makes FindNextStop begin the first block at index 0.
		m_startIndex = m_stopIndex = -1;
		FindNextStop();
		// The last block has no trailing b, so its stop is m_credits.Length. The next FindNextStop
		// then sets start to Length + 1, which ends the loop.
		while(m_startIndex < m_credits.Length)
		{
			m_startTime = Time.time;
			m_endTime = Time.time + m_fadeTime;
			m_fadeOut = false;
			m_fadeIn = true;
			yield return(new WaitForSeconds(m_fadeTime));
			
			m_fadeIn = false;
			// Hold time grows with the block's entry count, headings and blanks included. A block
			// of three entries holds m_baseDelay + 3 * m_perNameDelay.
			yield return (new WaitForSeconds(m_baseDelay + m_perNameDelay * (m_stopIndex - m_startIndex)));
			
			m_startTime = Time.time;
			m_endTime = Time.time + m_fadeTime;
			m_fadeOut = true;
			// m_fadeOut stays set through m_betweenEntryDelay, so the block sits at alpha 0 until
			// the next one starts.
			yield return(new WaitForSeconds(m_fadeTime + m_betweenEntryDelay));
			
			FindNextStop();
		}
		
        if(!SkippableLockout.Active)
		    SceneLoader.LoadSceneThroughWhite(m_exitToLevel);
	}
	
	protected void OnGUI()
	{
		GUI.matrix = Screenx.AdjustedMatrix;
		
		float alpha, offset;
		if(m_fadeIn)
		{
			// With m_fadeOffset 40, halfway through the fade-in gives alpha 0.5 and offset 20. The
			// block settles at offset 0.
			alpha = Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
			offset = m_fadeOffset * (1 - Mathf.InverseLerp(m_startTime, m_endTime, Time.time));
		}
		else if(m_fadeOut)
		{
			// Alpha falls to 0 while the offset moves from 0 to -m_fadeOffset, so the block keeps
			// moving in the direction it came in.
			alpha = 1 - Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
			offset = -m_fadeOffset * Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
		}
		else
		{
			alpha = 1;
			offset = 0;
		}
		
		GUI.color = new Color(1, 1, 1, alpha);
		GUILayout.BeginArea(new Rect(200, offset, 824, 768));
		
		// The flexible spaces before and after the loop centre the block vertically in the area.
		GUILayout.FlexibleSpace();
		for(int i = m_startIndex; i < m_stopIndex; i++)
		{
			char[] sep = new char[] { '\t' };
			string[] entry = m_credits[i].Split(sep);
			// An entry without a tab splits into one part and is drawn as an indented name.
			if(entry.Length == 1)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Space(20);
				GUILayout.Label(entry[0], m_skin.GetStyle(m_nameStyle));
				GUILayout.EndHorizontal();
			}
			else
			{
					//Showing Spoilers?
                if(entry[0].Contains("s") && m_showSpoilerCreditsVar && !m_showSpoilerCreditsVar.Value)
                {
                    // Hidden s entries include s-flagged b entries that FindNextStop stepped over,
                    // so those never draw.
                    continue;
                }
                
                if(entry[0].Contains("c") && m_showCESubtitleVar && !m_showCESubtitleVar.Value)
                {
                    continue;
                }
                GUIStyle style;
				float indentAmount = 0;
				bool localize = false;
				
                if(entry[0].Contains("h"))
                {
					style = m_skin.GetStyle(m_headingStyle);
				}
				else
				{
					style = m_skin.GetStyle(m_nameStyle);
					indentAmount = 20;
				}
				// l is checked separately from h, so both headings and names can be localized.
				if (entry[0].Contains("l"))
				{
					localize = true;
				}
				GUILayout.BeginHorizontal();
				if(indentAmount != 0)
				{
					GUILayout.Space(indentAmount);
				}
				if (localize)
				{
					GUILayout.Label(LocalText.Get(entry[1]), style);
				}
				else
				{
					GUILayout.Label(entry[1], style);
				}
				GUILayout.EndHorizontal();
			}
		}
		GUILayout.FlexibleSpace();
		
		GUILayout.EndArea();
	}
	
	protected void FindNextStop()
	{
		m_startIndex = m_stopIndex + 1;
		m_stopIndex = m_startIndex;
		while(m_stopIndex < m_credits.Length)
		{
			char[] sep = new char[] { '\t' };
			string[] entry = m_credits[m_stopIndex].Split(sep);
			// Only tab-flagged b entries end a block. A hidden spoiler b is stepped over, which
			// merges the blocks on either side of it.
			if(entry.Length > 1 && entry[0].Contains("b"))
			{
                //Showing Spoilers?
                if (!(entry[0].Contains("s") && m_showSpoilerCreditsVar && !m_showSpoilerCreditsVar.Value))
                {
                    break;
                }
			}
			m_stopIndex++;
		}
	}

}
