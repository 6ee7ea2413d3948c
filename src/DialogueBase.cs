/*
 * Holds one character's dialogue as an asset: a name, an opening line, the main sentences, and
 * reactions for walking away and for coming back. It also holds two flags that the dialogue
 * runtime writes during play. DialogueSentence pairs an optional voice clip with the text shown on
 * screen.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DialogueBase", menuName = "MazeMayhem/Dialogue/Create new dialogue")]
public class DialogueBase : ScriptableObject
{
    /// <summary>
    /// DialogueDone and WalkedAway live on the shared asset, so every component that references it
    /// reads and writes the same values.
    /// </summary>
    public bool DialogueDone;
    public bool WalkedAway;

    /// <summary>
    /// When false, a finished dialogue is not started again, either by the trigger or by a manual
    /// call.
    /// </summary>
    [SerializeField] bool repeat;
    public bool Repeat { get { return repeat; } }

    [SerializeField] string characterName;
    public string CharacterName { get { return characterName; } }

    [Space(10)]
    [SerializeField] DialogueSentence firstContact;
    public DialogueSentence FirstContact { get { return firstContact; } }

    [SerializeField] DialogueSentence[] sentences;
    public DialogueSentence[] Sentences { get { return sentences; } }

    [SerializeField] DialogueSentence walksAwayReaction;
    public DialogueSentence WalksAwayReaction { get { return walksAwayReaction; } }

    [SerializeField] DialogueSentence comesBackReaction;
    public DialogueSentence ComesBackReaction { get { return comesBackReaction; } }
}

[System.Serializable]
public class DialogueSentence
{
    [SerializeField] AudioClip sound;
    public AudioClip Sound { get { return sound; } }

    [SerializeField, TextArea] string text;
    public string Text { get { return text; } }
}
