using UnityEngine;

// this is a hack becuase "subtitle" seems to fade in, and then immediately fade out... barely worth the effort, tho.
public class HideDuringSubtitles : GameGUIItem
{
    protected override void Update()
    {
        base.Update();

        if( Subtitles.IsPlaying )
            renderer.enabled = false;

    }   
}
