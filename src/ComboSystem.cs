/*
 * Indexes a tree of ComboState nodes for one player and tracks which state is current.
 * RegisterRoot walks the tree twice: along each state's nodes links, to give every reachable combo
 * node a level and depth and to collect the leaf that ends each combo, and along the transform
 * hierarchy, to number every state and fill the player's lookup arrays. Start, and in the editor
 * the updateCombo flag read in Update, rebuild from whatever root is assigned. SetCurrentState,
 * Win and Lose then move play between states.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ComboState))]
[ExecuteInEditMode]
public class ComboSystem : MonoBehaviour {
    public PlayerInfo player;
    public ComboState currentState;
    public ComboState previousState;
    public ComboState initialState;
    public ComboState win;
    public ComboState lose;
    public ComboState root;
    public bool inputNow;
    public bool isTimeOut;
    public int maxLevel;
    public int maxDepth;
    public int count;
    public bool updateCombo;
    /// <summary>
    /// Leaf states in the order CheckChildren reaches them; a leaf's index is its level, so
    /// comboEnds[j] ends combo j.
    /// </summary>
    ArrayList comboEnds;

    void Awake() {
        isTimeOut = false;
        inputNow = false;
        currentState = null;
        previousState = null;
    }

    void Start () {
        if (root != null) {
            // RegisterRoot does nothing while a root is already set, so root is cleared first to
            // force a full rebuild from the same node.
            ComboState oldRoot = root;
            root = null;
            RegisterRoot(oldRoot);
        }
    }

    void Update() {
        if (updateCombo) {
            updateCombo = false;

            if (root != null) {
                ComboState oldRoot = root;
                root = null;
                RegisterRoot(oldRoot);
            }
        }

        // In play the tree is built once, so the component stops here; in the editor it keeps
        // running so that setting updateCombo again rebuilds.
        if (Application.isPlaying) {
            enabled = false;
        }
    }

    public void SetCurrentState(ComboState state) {
        // Keeps the state being left, so previousState always trails currentState by one change.
        previousState = currentState;
        currentState = state;
    }

    public void RegisterRoot(ComboState root) {
        // Runs only when no root is registered and a non-null root is given; a null argument
        // leaves everything as it was.
        if (this.root == null && root != null) {
            maxLevel = 0;
            maxDepth = 0;
            this.root = root;

            this.root.isRootNode = true;

            if (comboEnds != null) {
                comboEnds.Clear();
            }

            comboEnds = new ArrayList();

            // Must run before the arrays below are sized, since it sets maxLevel (one per combo
            // leaf) and each leaf's depth.
            CheckChildren(root, 0);
            
            count = 0;
            // IDs follow the transform hierarchy in preorder, so count ends as the number of
            // states under root including root itself, which sizes totalComboList.
            GiveIDAndCount(root);

            Debug.Log("count = " + count);
            if (player != null) {
                player.totalComboList = new ComboState[count];
                StoreCombo(root);

                int max = maxLevel;

                player.comboList = new ComboState[max][];
                player.comboDepth = new int[max];

                // Each row holds one combo path from root to leaf: a leaf at depth 3 gives a row
                // of 4 slots, indices 0 to 3.
                for (int j = 0; j < maxLevel; j++) {
                    player.comboDepth[j] = GetDepth(j);
                    player.comboList[j] = new ComboState[player.comboDepth[j] + 1];
                }
            }
        }
    }

    public ComboState GetRoot() {
        return this.root;
    }

    int GetDepth(int level) {
        // Level j is the j-th leaf CheckChildren found, so this is the length of combo j minus
        // one.
        ComboState end = (ComboState)comboEnds[level];
        return end.depth;
    }
    
    void GiveIDAndCount(ComboState state) {
        state.stateID = count++;
        state.player = this.player;

        int childCount = state.transform.childCount;
        if (childCount < 1) { return; }

        for (int i = 0; i < childCount; i++) {
            GiveIDAndCount(state.transform.GetChild(i).GetComponent<ComboState>());
        }
    }

    void StoreCombo(ComboState state) {
        player.totalComboList[state.stateID] = state;

        if (state.comboAnimation == null) {
            Debug.LogWarning("ComboAnimation Missing! ::: Node Name = " + state.gameObject + " @ " + player.gameObject);
        } else {
            Debug.Log("ComboAnimation = " + state.comboAnimation.name + " @ " + player.gameObject);
        }

        if (state.superPose) {
            if (state.superPoserEffectPosition == null) {
                Debug.LogWarning("superPoserEffectPosition Missing! ::: Node Name = " + state.gameObject + " @ " + player.gameObject);
            }
        }
        int childCount = state.transform.childCount;
        if (childCount < 1) { return; }

        for (int i = 0; i < childCount; i++) {
            StoreCombo(state.transform.GetChild(i).GetComponent<ComboState>());
        }
    }
    

    /// <summary>
    /// Writes states into comboList[level], one slot per depth, following at each node the first
    /// child whose level equals level; it stops at a non-combo node, a node with no links, or when
    /// no child carries that level.
    /// </summary>
    void ListUpCombo(ComboState state, int level, int depth) {
        if (!state.isComboNode) { return; }
        player.comboList[level][depth] = state;

        int length = state.nodes.Length;
        if (length < 1) { return; }

        for (int i = 0; i < length; i++) {
            if (state.nodes[i].childNode.level == level) {
                ListUpCombo(state.nodes[i].childNode, level, depth + 1);
                return;
            }
        }
    }

    /// <summary>
    /// Each node takes the current leaf count as its level, so a node's level is the index of the
    /// first combo leaf below it; a node with no links or marked isShoot ends a combo. Example: a
    /// root with leaf children A and B gives root and A level 0 and B level 1, both leaves depth 1,
    /// and maxLevel 2.
    /// </summary>
    void CheckChildren(ComboState state, int depth) {
        if (!state.isComboNode) { return; }
        state.player = player;
        state.level = maxLevel;
        state.depth = depth;
        if (depth > maxDepth) {
            maxDepth = depth;
        }

        int length = state.nodes.Length;
        if (length < 1 || state.isShoot) {
            maxLevel++;
            comboEnds.Add(state);
            return;
        }

        for (int i = 0; i < length; i++) {
            CheckChildren(state.nodes[i].childNode, depth + 1);
        }
    }
    
    /// <summary>
    /// Creates a sibling of this object, under the same parent, carrying a new ComboState named
    /// comboName that shares the root's player; it is neither a transform child of root nor in any
    /// nodes array, so it is outside the tree RegisterRoot walks until placed there.
    /// </summary>
    public ComboState AddCombo(string comboName) {
        // Also points root at this object's own ComboState, which RequireComponent guarantees
        // exists.
        root = GetComponent<ComboState>();

        GameObject comboObject = new GameObject();
        comboObject.transform.parent = transform.parent;

        ComboState newCombo = comboObject.AddComponent<ComboState>();

        comboObject.name = comboName;
        newCombo.name = comboName;

        newCombo.player = root.player;

        return newCombo;
    }
    
    public void Win() {
        // Win and Lose need currentState to be set; with no win or lose state assigned they do
        // nothing.
        if (win) {
            currentState.ChangeStateTo(win);
        }
    }

    public void Lose() {
        if (lose) {
            currentState.ChangeStateTo(lose);
        }
    }
}
