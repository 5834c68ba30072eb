/*
 * Shows a string as a row of copies of plackardMesh, each showing one character by shifting its
 * texture along a strip in stringReference order. Setting display rebuilds the row only when the
 * length changes, then updates every texture offset. Awake shows initialDisplay.
 */
using UnityEngine;
using System.Collections.Generic;

public class Number3D : MonoBehaviour {
    public Transform plackardMesh;
	
	public bool centered;
	
    public Color tintColor = Color.white;
    public string tintShaderVar = "_TintColor";

    public string initialDisplay = "$0.00";
    
    public float digitWidth = 32;
    public float digitHeight = 64;
    public float digitSpacing = 10;

    private string _display = string.Empty;
    private List<Transform> _plackards = new List<Transform>();

    public string display
    {
        set
        {
            // Unchanged text skips all work; since _display starts empty, the first set from Awake
            // builds the row.
            if(_display == value)
            {
                return;
            }

            if(_display.Length != value.Length)
            {
                SetPlackardCountTo(value.Length);
            }

            _display = value;

            UpdateMaterials();
        }
        get
        {
            return _display;
        }
    }

    /// <summary>
    /// New plackards take the tint when created; existing ones change colour only when this is
    /// called.
    /// </summary>
    public void UpdateColor() {
        foreach (Transform plackard in _plackards) {
            plackard.renderer.material.SetColor(tintShaderVar, tintColor);
        }
    }
    
    /// <summary>
    /// Each character's texture offset is its index here divided by the 16 characters, so '$' at
    /// index 10 gives 0.625.
    /// </summary>
    private static string stringReference = "0123456789$.,-: ";

    void SetPlackardCountTo(int count)
    {
        int amendment = _plackards.Count;

        // Only one of these loops runs: the first adds missing plackards, the second removes
        // extras from the end.
        for(int pindex = 0; pindex < count-amendment; pindex++)
        {
            Transform newPlackard = (Transform)Instantiate(plackardMesh);
            newPlackard.renderer.material.SetColor(tintShaderVar, tintColor);
            _plackards.Add(newPlackard);

            newPlackard.parent = transform;
        }

        for(int pindex = 0; pindex < amendment-count; pindex++)
        {
            Destroy(_plackards[_plackards.Count-1].gameObject);
            _plackards.RemoveAt(_plackards.Count-1);
        }

	    // Centring shifts the row left by half its span: four digits with width 32 and spacing 10
	    // step by 42, giving positions -63, -21, 21 and 63.
	    Vector3 offset = centered ? 
		    Vector3.left * ((_plackards.Count - 1) * (digitSpacing+digitWidth))/2 : 
		    Vector3.zero;
	
        Vector3 localStep = new Vector3(digitWidth+digitSpacing,0, 0);

        for(int pindex = 0; pindex < _plackards.Count; pindex++)
        {
            _plackards[pindex].transform.localScale = new Vector3(digitWidth, digitHeight, 1);
            _plackards[pindex].transform.localPosition = offset + localStep * pindex;
        }
    }

    void UpdateMaterials()
    {
        for(int pindex = 0; pindex < _plackards.Count; pindex ++)
        {
            // A character not in stringReference gives index -1, which becomes an offset of
            // -0.0625.
            int valueIndex = stringReference.IndexOf(_display.Substring(pindex,1));
            _plackards[pindex].renderer.material.mainTextureOffset = new Vector2((((float)valueIndex)/((float)stringReference.Length)), 0);
        }
    }

    void Awake()
    {
        display = initialDisplay;
    }
}
