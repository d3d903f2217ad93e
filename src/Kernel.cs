/*
 * Forwards Unity lifecycle events to UGame.Core: startup, per-frame and fixed-step updates,
 * repaint drawing, pause, focus and quit.
 */
using UnityEngine;

public class Kernel :  MonoBehaviour {

    private void Awake() {
	
	UGame.Core.Init();


	}

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
	UGame.Core.Update(Time.deltaTime);
    }


 
    void FixedUpdate() {
	UGame.Core.FixedUpdate(Time.fixedDeltaTime);
    }



    private void OnPostRender() {

	
    }



    private void OnGUI() {

	// OnGUI fires for several event types each frame, so drawing only on Repaint avoids repeated
	// Draw calls.
	if(Event.current.type == EventType.Repaint)
	{
	    UGame.Core.Draw();
	}




    }

    void OnApplicationPause(bool thePause) {
	UGame.Core.ApplicationPause(thePause);
    }


    void OnApplicationFocus(bool theFocus) {
	UGame.Core.ApplicationFocus(theFocus);
    }

    void OnApplicationQuit() {
	// A false answer cancels quitting and skips Finit, so teardown runs only on confirmed quits.
	if(!UGame.Core.ApplicationConfirmQuit()) {
	    Application.CancelQuit();
	}
	else {
	    UGame.Core.Finit();
	}
    }



}
