/*
 * Base for UI displays that waits for the first Room.OnLoaded event before setting up. It then
 * wires every child Button, inactive ones included, so each click is routed by the button's game
 * object name. A click goes first to the subclass's OnButtonClicked, then to the static
 * OnDisplayButtonClicked event. Setting interactable mirrors the flag onto every child GazeTarget.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class Display : MonoBehaviour {
    // Helper Delegates 
    //-------------------------------------------------------------------------
    public delegate void ButtonClickedEventHandler( Display dsiplay, string name );

    // Events 
    //-------------------------------------------------------------------------
    public static event ButtonClickedEventHandler OnDisplayButtonClicked;

    // Protected Data
    //-------------------------------------------------------------------------
    protected Canvas m_canvas;
    /// <summary>
    /// Set only after OnInit returns, so it is still false while subclass setup runs.
    /// </summary>
    protected bool   m_initialized;
    protected bool   m_interactable;

    protected abstract void OnInit();
    protected abstract void OnButtonClicked( string name );

    public void Awake() {
        Room.OnLoaded += OnRoomLoaded;
    }

    public void OnDestroy() {
        Room.OnLoaded -= OnRoomLoaded;
    }

    //--------------------------------------------------------------------------
    public bool interactable {
        get {
            return m_interactable;
        }

        set {
            m_interactable = value;
            // Passing true includes inactive children, so hidden targets already carry the state
            // when shown.
            GazeTarget[] targets = GetComponentsInChildren<GazeTarget>( true );
            foreach ( GazeTarget target in targets ) {
                target.interactable = m_interactable;
            }
        }
    }

    //--------------------------------------------------------------------------
    // Private methods 
    protected void OnClick( string name ) {
        // Child handling
        OnButtonClicked( name );

        // Subclass handling runs before outside listeners are notified.
        if (OnDisplayButtonClicked != null) {
            OnDisplayButtonClicked( this, name );
        }
    }

    protected void AddButtonListener( Button b, string value ) {
        // The name is captured per listener, so each button reports its own name.
        b.onClick.AddListener( () => { OnClick( value ); });
    }

    //--------------------------------------------------------------------------
    private void OnRoomLoaded( Room room ) {
        // Unsubscribes on the first load, so setup runs once even if more rooms load later.
        Room.OnLoaded -= OnRoomLoaded;
        // Sets the field rather than the property, so child GazeTargets are left untouched here.
        m_interactable = true;

        // Init UI
        // Extract canvas and events from child components
        m_canvas = GetComponent<Canvas>();
        // Buttons are collected before OnInit, so buttons a subclass creates during or after
        // OnInit are not wired by this pass.
        Button[] buttons = GetComponentsInChildren<Button>( true );
        foreach ( Button button in buttons ) {
            AddButtonListener( button, button.gameObject.name );
        }

        OnInit();
        m_initialized = true;
    }
}
