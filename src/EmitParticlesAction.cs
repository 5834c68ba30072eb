/*
 * Starts, stops or bursts particle effects on a target object when the action runs, driving the
 * legacy emitter and the newer particle system if either is present.
 */
using UnityEngine;
using System.Collections;

public class EmitParticlesAction : Action
{
    public GameObject Particles;
    public bool OneShot;
    public bool TurnOn = true;

    // Public properties
    public override string ActionName
    {
        get
        {
            return "Emit Particles";
        }
    }

    // Overrides
    protected override IEnumerator _StartAction(ActionProcessor processor)
    {
        ParticleEmitter l_CEmitter = Particles.GetComponent< ParticleEmitter >();
        if ( l_CEmitter != null )
        {
            // OneShot applies only to the legacy emitter; the particle system below follows TurnOn
            // either way.
            if ( OneShot == true )
            {
                l_CEmitter.Emit();
            }
            else
            {
                l_CEmitter.emit = TurnOn;
            }
        }

        ParticleSystem l_CSystem = Particles.GetComponent< ParticleSystem >();
        if ( l_CSystem != null )
        {
            if ( TurnOn == true )
            {
                l_CSystem.Play();
            }
            else
            {
                l_CSystem.Stop();
            }
        }

        yield return 1;
    }

    public override Coroutine Skip(ActionProcessor processor)
    {
        // Skipping changes nothing, so the particles keep their current state.
        return null;
    }
}
