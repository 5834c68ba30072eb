/*
 * Keeps a ranked list of named scores in a tab-separated text file and draws it as a high-score
 * panel with buttons that start the game or go back. Start stores the component in a static field
 * and loads the file. The static AddScore then adds an entry for the current profile, sorts and
 * prunes the list, and rewrites the file, so Start must have run first. The panel shows the first
 * ten rows, plus the player's first row when it ranks lower.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class ValriliaHighScoreDisplay : SystemGUIModule
{
    /// <summary>
    /// Set in Start; the static AddScore reaches the list and the save through it.
    /// </summary>
    private static ValriliaHighScoreDisplay m_instance;

    [Localizable]
    public const string kPlayValriliaKey = "Play Valrilia 2";
    [Localizable]
    public const string kHighScoreKey = "High Scores";
    [Localizable]
    public const string kBackKey = "Back";
    [SerializeField] protected ScriptableRect m_area;
    [SerializeField] protected string m_valriliaNodeName;

    [SerializeField] protected Texture m_gemTexture1;
    [SerializeField] protected Texture m_gemTexture2;

    struct ValriliaScore
    {
        public int Score;
        public string Name;

        public ValriliaScore(string name, int score)
        {
            Score = score;
            Name = name;
        }
    }

    private List<ValriliaScore> m_scores;

	public ValriliaHighScoreDisplay()
	{
	}

	public static int HighScore
	{
        get { return 0;
        }
	}

    public static void AddScore(int score)
    {
        var ns = new ValriliaScore(ProfileManager.CurrentProfile.Name, score);
        m_instance.m_scores.Add(ns);
        m_instance.SortScores();
        m_instance.Save();
    }

	public string Path 
	{
		get
		{
			return Paths.GameAppDataPath + "zemscore.txt";
		}
	}

	

	public override string[] ActiveModes
	{
		get
		{
			return new string[] {"valrilia"};
		}
	}

	private void Save()
	{
		var lines = new string[m_scores.Count];
		
		// Each line is the name, a tab and the score in invariant culture, which is the format
		// Load parses back.
		for(int i = 0; i < lines.Length; i++)
			lines[i] = m_scores[i].Name + "\t" + m_scores[i].Score.ToString(System.Globalization.CultureInfo.InvariantCulture);
		
		System.IO.File.WriteAllLines(Path, lines);
	}
	private void Load()
	{
		if(System.IO.File.Exists(Path))
		{
			var lines = System.IO.File.ReadAllLines(Path);
			m_scores = new List<ValriliaScore>();
			
			for(int i = 0; i < lines.Length; i++)
			{
				var line = lines[i];
				var data = line.Split('\t');
				
				// Lines without exactly one tab are skipped, and a score that fails to parse is
				// stored as 0.
				if(data.Length == 2)
				{
					var newScore = 0;
					int.TryParse(data[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out newScore);
					m_scores.Add(new ValriliaScore(data[0], newScore));
				}
			}
		}
		else
			m_scores = new List<ValriliaScore>();
	}

    public override void DrawGUI()
    {
        GUILayout.BeginArea(m_area, GUI.skin.GetStyle("Valrilia Score BG"));
        GUILayout.Label(LocalText.Get(kHighScoreKey));
        Rect lr = GUILayoutUtility.GetLastRect();
        Rect tr = lr;
        tr.height = 64;
        tr.width = 64;

        tr.x = 20;
        GUI.DrawTexture(tr, m_gemTexture1);
        tr.x = lr.width - tr.width;
        GUI.DrawTexture(tr, m_gemTexture2);

        bool playerFoundHeader = false;

        // The loop goes past ten rows only until it finds the player's first row. If the player's
        // best is at index 14, rows 10 to 13 are skipped, row 14 is drawn and the loop ends.
        for (int i = 0; (i < 10 || !playerFoundHeader) && i < m_scores.Count; i++)
        {
            bool isPlayerRow = false;

            // Only the player's first, highest row is coloured yellow; GUI.color is reset to white
            // after each drawn row.
            if(!playerFoundHeader)
            {
                if (m_scores[i].Name == ProfileManager.CurrentProfile.Name)
                {
                    GUI.color = Color.yellow;
                    playerFoundHeader = true;
                    isPlayerRow = true;
                }
            }

            if (i >= 10 && !isPlayerRow)
                continue;

            GUILayout.BeginHorizontal();
            GUILayout.Label(m_scores[i].Name);
            GUILayout.Label(m_scores[i].Score.ToString());
            GUILayout.EndHorizontal();

            GUI.color = Color.white;
        }
        GUILayout.FlexibleSpace();
        if(GUILayout.Button(LocalText.Get(kPlayValriliaKey)))
        {
            SystemGUI.SetStateStack();
            SceneLoader.LoadSceneThroughBlack(m_valriliaNodeName);
        }
        if (GUILayout.Button(LocalText.Get(kBackKey)))
        {
            SystemGUI.PopState();
        }
        GUILayout.EndArea();
    }

    void SortScores()
    {
        // Negating the comparison sorts by score from highest to lowest; List.Sort is not stable,
        // so equal scores may change order.
        m_scores.Sort((x, y) =>
        {
            return -x.Score.CompareTo(y.Score);
        });
        
        // Below the top ten, only the first and best entry for each name is kept. If Ann is in the
        // top ten, a later Ann row at index 12 is removed and i steps back, so the row that shifts
        // into index 12 is still checked.
        if(m_scores.Count > 10)
        {
            HashSet<string> names = new HashSet<string>();
            
            for(int i = 0; i < 10; i++)
            {
                names.Add(m_scores[i].Name);
            }

            for(int i = 10; i < m_scores.Count; i++)
            {
                if(names.Contains(m_scores[i].Name))
                {
                    m_scores.RemoveAt(i);
                    i--;
                }
                else
                {
                    names.Add(m_scores[i].Name);
                }
            }
        }
    }

    void Start()
    {
        // Must run before AddScore, which needs m_instance and its loaded list.
        m_instance = this;
        Load();
    }
}
