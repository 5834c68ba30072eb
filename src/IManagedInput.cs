using UnityEngine;

public interface IManagedInput
{
    int Priority { get; }
    bool WantsInput { get; } //should return true if this script is currently accepting input. if any scripts registered with InputSource report true then mouse presses will not be handled by the game objects
    bool OnManagedInputUp();
}
