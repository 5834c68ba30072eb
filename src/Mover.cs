/*
 * Moves its object to a point with smoothstep easing over a set time, in local or world space, as
 * a coroutine the caller must start. Shared fields let FinishMovement snap to the target and end
 * the loop early, and a stored callback runs when a move ends.
 */
using UnityEngine;
using System.Collections;

public class Mover : MonoBehaviour {
	private Vector3 moveEndPoint;
	private Vector3 moveStartPoint;
	private float moveStartTime;
	private float moveEndTime;
	private callbackDelegate callback;
	public bool isMoving;
	private bool moveLocal;
   
    /// <summary>
    /// Runs the full overload as a nested coroutine, so this overload must itself be started with
    /// StartCoroutine.
    /// </summary>
    public IEnumerator  MoveTo ( Vector3 point, float time, bool localSpace ) {
		yield return StartCoroutine (MoveTo(point, time, null, localSpace));
	}
	
    public IEnumerator  MoveTo ( Vector3 point, float time, AudioClip moveSound, bool localSpace ) {
        if (moveSound != null) {
            AudioManager.PlaySFX(moveSound);
        }
        isMoving        = true;
        moveStartPoint  = localSpace ? transform.localPosition : transform.position;
        moveEndPoint    = point;
        moveLocal       = localSpace;
        moveStartTime   = Time.time;
        moveEndTime     = moveStartTime + time;
        float u = 0;
        // A zero or negative time skips the loop and snaps straight to the end point.
        while (u < 1 && moveEndTime > moveStartTime) {
            yield return 1;
            // The yield comes first, so a FinishMovement call during the wait ends the loop on the
            // next frame.
            if (!isMoving) break;
            // InverseLerp clamps u to 0..1, so a late frame lands exactly on the end point.
            u = Mathf.InverseLerp(moveStartTime, moveEndTime, Time.time );
            if (localSpace) {
                transform.localPosition = new Vector3(
                    Mathf.SmoothStep(moveStartPoint.x, moveEndPoint.x, u), 
                    Mathf.SmoothStep(moveStartPoint.y, moveEndPoint.y, u), 
                    Mathf.SmoothStep(moveStartPoint.z, moveEndPoint.z, u) 
                );
            } else {
                transform.position = new Vector3(
                    Mathf.SmoothStep(moveStartPoint.x, moveEndPoint.x, u), 
                    Mathf.SmoothStep(moveStartPoint.y, moveEndPoint.y, u), 
                    Mathf.SmoothStep(moveStartPoint.z, moveEndPoint.z, u) 
                );
            }
        }
        isMoving = false;
        if (localSpace) {
            transform.localPosition = moveEndPoint;
        } else {
            transform.position = moveEndPoint;
        }
        // The callback is kept after use, so it runs again when each later move ends, including
        // one cut short.
        if (callback != null) {
            callback();
        }
    }

    public IEnumerator DelayedMoveTo(Vector3 point, float time, float delayTime, bool localSpace) {
        yield return StartCoroutine(DelayedMoveTo(point, time, delayTime, null, localSpace));
    }

    public IEnumerator DelayedMoveTo(Vector3 point, float time, float delayTime, AudioClip moveSound, bool localSpace) {
        // Setting the target before the delay lets FinishMovement snap there during the wait;
        // MoveTo still runs afterwards and eases from that point to itself.
        isMoving = true;
        moveEndPoint = point;
        moveLocal = localSpace;
        yield return new WaitForSeconds(delayTime);
        yield return StartCoroutine(MoveTo(point, time, moveSound, localSpace));
    }

    public void FinishMovement() {
        if (isMoving) {
            isMoving = false;
            if (moveLocal) transform.localPosition = moveEndPoint; else transform.position = moveEndPoint;
        }
    }

    public void SetCallback(callbackDelegate callback) {
		this.callback = callback;
	}
	
	public void SelfDestruct() {
		Destroy (gameObject);
	}
	
	public delegate void callbackDelegate();
}
