/*
 * Places a screen-space combo guide over the player's current combo state. Each LateUpdate reads
 * the combo system's current state. Once per distinct state it turns on the timing note, the
 * backboard and the direction notes the state asks for. The world anchor comes from sampling the
 * state's animation at its impact time and reading the target transform. That point is then
 * projected through the player camera every frame with GUI offsets and a fixed depth.
 */
using UnityEngine;

public class NextComboIndicator : MonoBehaviour 
{
    public PlayerInfo player;

    public Animation myAnimation;

    public Transform target;

    public ComboGuideNote timing;

    public ComboGuideNote up;

    public ComboGuideNote touch;

    public ComboGuideNote down;

    public TransformSwitch backBoard;

    public bool havingAnimation;

    /// <summary>
    /// Cached from player in Start and read every LateUpdate, so player must be assigned before
    /// Start runs.
    /// </summary>
    private ComboSystem comboSystem;

    /// <summary>
    /// Last world point sampled at impact time, kept across frames so the indicator stays pinned
    /// while shown; it keeps its old value if no animation is sampled.
    /// </summary>
    private Vector3 position3d;

    private Vector3 position;

    /// <summary>
    /// Guards ShowOn so it runs once per state rather than every frame; cleared by ShowOff and on a
    /// state change.
    /// </summary>
    private bool isShowing;

    private ComboState previousState;

    private string animationName;

    /// <summary>
    /// Written as the z of the screen position so the indicator sits at a fixed UI depth.
    /// </summary>
    public float uiDepth = -750f;

	void Start ()
    {
        comboSystem = player.comboSystem;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        previousState = null;

        //Off
        ShowOff();
    }

    void LateUpdate ()
    {
        //Get current State
        ComboState state = comboSystem.currentState;
        // Unity object check: with no current state the indicator neither updates nor moves.
        if (!state) return;

        if (myAnimation != null)
        {
            // This early hide only applies when an Animation is assigned; without one, the guide
            // stays as last shown.
            if (state.inputSuccess || !state.inputNow || !state.isComboNode)
            {
                ShowOff();
                return;
            }
        }

        // Reference comparison: a new state object re-arms the show step even if its contents
        // match.
        if (previousState != state)
        {
            previousState = state;
            isShowing = false;
        }

        int nodeCount = state.nodes.Length;

        //On
        if (state.inputNow && !isShowing && nodeCount > 0)
        {
            //Animation
            if (myAnimation != null && state.isComboNode && !state.isShoot && state.nodes.Length > 0)
            {
                if (state.pairBallAnimation != null)
                {
                    animationName = state.pairBallAnimation.name;
                    // The clip is registered under its own name on first use; later states with
                    // the same clip reuse it.
                    if (!myAnimation[animationName]) myAnimation.AddClip(state.pairBallAnimation, animationName);
                    myAnimation[animationName].time = state.impactTime;
                    myAnimation.clip = myAnimation[animationName].clip;
                }
                else
                {
                    animationName = state.comboAnimation.name;
                    if (!myAnimation[animationName]) myAnimation.AddClip(state.comboAnimation, animationName);
                    myAnimation[animationName].time = state.impactTime;
                    myAnimation.clip = myAnimation[animationName].clip;
                }

                myAnimation.Play();
                // Sample applies the pose at impact time immediately, so target.position below
                // reads the impact-frame position; Stop keeps the clip from advancing.
                myAnimation.Sample(); 
                position3d = target.position;
                myAnimation.Stop();
            }

            //Show
            ShowOn(state);
        }

        // Screen point plus GUI offsets, for example x 300 with guiViewXOffset 10 becomes 310.
        position = player.myCamera.WorldToScreenPoint(position3d);
        position.x += GUIRoot.instance.guiViewXOffset;
        position.y += GUIRoot.instance.guiViewYOffset;
        position.z = uiDepth;
        transform.position = position;
        transform.rotation = Quaternion.identity;
    }

    void ShowOff()
    {
        isShowing = false;
        if (up) up.gameObject.SetActive(false);
        if (touch) touch.gameObject.SetActive(false);
        if (down) down.gameObject.SetActive(false);
        if (timing) timing.gameObject.SetActive(false);
        // Unlike the notes, backBoard has no null guard and must be assigned.
        backBoard.Off();
    }

    void ShowOn(ComboState state)
    {
        isShowing = true;
        // Direction notes are cleared first so notes from the previous state don't stay visible.
        if (up) up.gameObject.SetActive(false);
        if (touch) touch.gameObject.SetActive(false);
        if (down) down.gameObject.SetActive(false);
        backBoard.On();

        if (timing)
        {
            timing.gameObject.SetActive(true);
            timing.StartComboGuide(comboSystem.currentState);
        }

        if (player.isOneWayMode)
        {
            // One-way mode shows only the selected node's direction, so that index must lie within
            // nodes.
            switch (state.nodes[state.oneWayComboSelectedNode].input)
            {
                case InputManager.InputState.UP:
                    if (up)
                    {
                        up.gameObject.SetActive(true);
                        up.StartComboGuide(comboSystem.currentState);
                    }
                    break;
                case InputManager.InputState.TOUCH:
                    if (touch)
                    {
                        touch.gameObject.SetActive(true);
                        touch.StartComboGuide(comboSystem.currentState);
                    }
                    break;
                case InputManager.InputState.DOWN:
                    if (down)
                    {
                        down.gameObject.SetActive(true);
                        down.StartComboGuide(comboSystem.currentState);
                    }
                    break;
            }
        }
        else
        {
            int nodeCount = state.nodes.Length;
            // Every node's direction is shown, e.g. nodes UP and DOWN enable both notes; repeated
            // directions restart the same note.
            for (int i = 0; i < nodeCount; ++i)
            {
                switch (state.nodes[i].input)
                {
                    case InputManager.InputState.UP:
                        if (up)
                        {
                            up.gameObject.SetActive(true);
                            up.StartComboGuide(comboSystem.currentState);
                        }
                        break;
                    case InputManager.InputState.TOUCH:
                        if (touch)
                        {
                            touch.gameObject.SetActive(true);
                            touch.StartComboGuide(comboSystem.currentState);
                        }
                        break;
                    case InputManager.InputState.DOWN:
                        if (down)
                        {
                            down.gameObject.SetActive(true);
                            down.StartComboGuide(comboSystem.currentState);
                        }
                        break;
                }
            }
        }
    }

}
