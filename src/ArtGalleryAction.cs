/*
 * Action that opens the art gallery at the configured index when it runs, and finishes in the same
 * step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ArtGalleryAction : Action
{
    public int m_galleryIndex;

    public override string ActionName { get { return "Show Gallery"; } }

    protected override IEnumerator _StartAction(ActionProcessor processor)
    {
        ArtGallery.ShowTrophy(m_galleryIndex);
        yield break;
    }
}
