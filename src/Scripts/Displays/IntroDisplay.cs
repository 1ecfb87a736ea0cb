/*
 * Puts a string, looked up by ID, on the bound Text, either all at once or typed out at 40
 * characters a second by Update. HideText clears the text and stops the typing, and animating lets
 * the intro wait until a message is fully shown.
 */
using UnityEngine;
using UnityEngine.UI;

// The screen of the intro that tells the story, one message at a time.
public class IntroDisplay : Display {
    // Constants
    //-------------------------------------------------------------------------
    private const float CHARACTERS_PER_SECOND = 40.0f;

    // Data
    //-------------------------------------------------------------------------
    private Text   m_text;
    private string m_fullText = string.Empty;
    private float  m_timer;
    private bool   m_animating;

    //--------------------------------------------------------------------------
    protected override void OnInit() {
        Utils.BindComponent( ref m_text, "Text", transform );
        m_text.text = string.Empty;
    }

    //--------------------------------------------------------------------------
    protected override void OnButtonClicked( string name ) {
    }

    //--------------------------------------------------------------------------
    // True while the text is still appearing.
    public bool animating {
        get {
            return m_animating;
        }
    }

    //--------------------------------------------------------------------------
    public void ShowText( string stringID, bool animate ) {
        // A missing string shows as empty text rather than null.
        m_fullText  = StringManager.instance.GetString( stringID ) ?? string.Empty;
        m_timer     = 0;
        // Empty text never animates, so animating is false at once.
        m_animating = animate && m_fullText.Length > 0;
        // When animating, the text starts blank and Update fills it in.
        m_text.text = m_animating ? string.Empty : m_fullText;

        Debug.LogFormat( "IntroDisplay: {0}: {1}", stringID, m_fullText );
    }

    //--------------------------------------------------------------------------
    public void HideText() {
        m_fullText  = string.Empty;
        // Clearing the flag keeps Update from writing the old text back.
        m_animating = false;
        m_text.text = string.Empty;
    }

    //--------------------------------------------------------------------------
    public void Update() {
        if ( !m_animating ) {
            return;
        }

        m_timer += Time.deltaTime;

        // After 0.1 s, 4 characters show; a 12-character message is complete at 0.3 s, and Min
        // stops count going past the end.
        int count = Mathf.Min( m_fullText.Length, Mathf.FloorToInt( m_timer * CHARACTERS_PER_SECOND ) );
        m_text.text = m_fullText.Substring( 0, count );
        // The flag drops on the frame that shows the last character, and from then on Update
        // returns early.
        m_animating = count < m_fullText.Length;
    }
}
