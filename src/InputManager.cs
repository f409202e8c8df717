/*
 * Base for input sources: keeps one shared instance across scene loads and declares reading and
 * clearing of the current InputState.
 */
using UnityEngine;

public abstract class InputManager : MonoBehaviour {

	public enum InputState {
		NONE,
		UP,
		DOWN,
		TOUCH,
		QUIT
	}

	public InputState currentState;
	public InputState lastState;
	
	public static InputManager	instance;

	private void Awake() {
		Initialize();
	}

	/// <summary>
	/// A later manager destroys its own GameObject, leaving the first as instance.
	/// </summary>
	protected void Initialize() {
		if(instance == null) {
			instance = this;
			DontDestroyOnLoad (this.gameObject); 
		} else {
			Destroy(this.gameObject);
		}
	}

	public abstract InputState GetInput();
	public abstract void ClearInputs();
}
