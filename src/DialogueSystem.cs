/*
 * Runs a spoken dialogue when a collider on triggerLayer enters, or when TriggerDialogueManually
 * is called. StartDialogue shows the canvas and plays the opening (or come-back) line and then
 * every sentence in order, timing each by its clip length or its word count, and finally marks the
 * asset done. Leaving the trigger before the end starts EndDialogue, which stops StartDialogue,
 * sets WalkedAway and plays the walk-away reaction, so the next start opens with the come-back
 * line. The fields startDialogue and endDialogue hold the running coroutines so each path can stop
 * the other, and playingManually blocks overlapping manual starts.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class DialogueSystem : MonoBehaviour
{
    [SerializeField] GameObject dialogueCanvas;
    [SerializeField] bool noTriggerExit;

    [SerializeField] TextMeshProUGUI tmpName;
    [SerializeField] TextMeshProUGUI tmpText;

    [SerializeField] LayerMask triggerLayer;
    [SerializeField] DialogueBase dialogueInfo;

    [SerializeField] UnityEvent onDialogueStart;
    [SerializeField] UnityEvent onDialogueComplete;

    Animator ani;

    AudioSource audioSource;

    IEnumerator startDialogue;
    IEnumerator endDialogue;

    /// <summary>
    /// Words per minute for sentences that have no clip. Both entry points set it to 60, which
    /// gives one second per word.
    /// </summary>
    int dialogueSpeed;

    bool playingManually;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        ani = GetComponentInParent<Animator>();

        tmpName.text = dialogueInfo.CharacterName + ":";
        // The left margin grows with the name length so the text starts after the name label. For
        // example, a 6-letter name gives 0.15 + 0.30 = 0.45.
        tmpText.margin = new Vector4(0.15f + 0.05f * dialogueInfo.CharacterName.Length, 0, 0, 0);
    }

    void OnTriggerEnter(Collider other)
    {
        dialogueSpeed = 60;
        // The done check comes before the layer check, so a finished, non-repeating dialogue
        // ignores every collider.
        if (dialogueInfo.DialogueDone)
        {
            if (!dialogueInfo.Repeat)
            {
                return;
            }
        }

        // Tests whether the collider's layer bit is set in the mask. For example, layer 8 gives 1
        // << 8 = 256, which matches only if the mask includes 256.
        if ((triggerLayer.value & (1 << other.gameObject.layer)) > 0)
        {
            dialogueInfo.DialogueDone = false;

            // A running walk-away reaction, or a dialogue that another player collider started, is
            // stopped before the dialogue starts again.
            if(endDialogue != null)
            {
                StopCoroutine(endDialogue);
            }
            if (startDialogue != null)
            {
                StopCoroutine(startDialogue);
            }

            startDialogue = StartDialogue();
            StartCoroutine(startDialogue);
        }
    }

    public void TriggerDialogueManually()
    {
        dialogueSpeed = 60;
        tmpName.text = dialogueInfo.CharacterName + ":";

        // playingManually is cleared when StartDialogue runs to its end or is stopped.
        if (playingManually)
        {
            return;
        }
        // The flag is set before the done check. So when a finished dialogue does not repeat, the
        // flag stays set and later manual calls return at the guard above.
        playingManually = true;
        if (dialogueInfo.DialogueDone)
        {
            if (!dialogueInfo.Repeat)
            {
                return;
            }
        }
        dialogueInfo.DialogueDone = false;
        if (endDialogue != null)
        {
            StopCoroutine(endDialogue);
        }

        startDialogue = StartDialogue();
        StartCoroutine(startDialogue);
    }

    IEnumerator StartDialogue()
    {
        onDialogueStart.Invoke();
        DialogueSentence firstSentence = dialogueInfo.FirstContact;
        //play first sentence or comebackreaction as first sentence.
        if (dialogueInfo.WalkedAway && dialogueInfo.ComesBackReaction.Text != "")
        {
            firstSentence = dialogueInfo.ComesBackReaction;
        }
        else
        {
            yield return new WaitForSeconds(1f); //field of view lag thing delay
        }

        // The text is cleared before the canvas shows, so text from an earlier run never appears.
        tmpText.text = "";
        dialogueCanvas.SetActive(true);

        // An opening line with empty text is skipped, and the dialogue goes straight to Sentences.
        if (firstSentence.Text != "")
        {
            if (ani != null)
            {
                ani.SetTrigger("Talking");
            }
            float wait = ActivateDialogueSentence(firstSentence);
            tmpText.text = firstSentence.Text;
            yield return new WaitForSeconds(wait);
        }

        foreach (DialogueSentence sentence in dialogueInfo.Sentences)
        {
            if (ani != null)
            {
                ani.SetTrigger("Talking");
            }
            // The next Talking trigger fires only after this wait ends.
            float wait = ActivateDialogueSentence(sentence);
            tmpText.text = sentence.Text;
            yield return new WaitForSeconds(wait);
        }

        if (ani != null)
        {
            ani.SetTrigger("Idle");
        }
        dialogueCanvas.SetActive(false);
        // Clearing WalkedAway makes the next run open with FirstContact again.
        dialogueInfo.WalkedAway = false;
        dialogueInfo.DialogueDone = true;
        playingManually = false;

        onDialogueComplete.Invoke();
    }

    void OnTriggerExit(Collider other)
    {
        if (noTriggerExit)
        {
            return;
        }

        if ((triggerLayer.value & (1 << other.gameObject.layer)) > 0)
        {
            // Only an unfinished dialogue is cut off; leaving after it completes does nothing.
            if (!dialogueInfo.DialogueDone)
            {
                endDialogue = EndDialogue();
                StartCoroutine(endDialogue);
            }
        }
    }

    IEnumerator EndDialogue()
    {
        dialogueInfo.WalkedAway = true;
        // Stopping here skips StartDialogue's closing steps, so DialogueDone stays false and
        // onDialogueComplete does not fire.
        StopCoroutine(startDialogue);
        playingManually = false;

        DialogueSentence bye = dialogueInfo.WalksAwayReaction;
        // With no walk-away text, the animator goes straight to Idle and the canvas closes at
        // once.
        if (bye.Text != "")
        {
            float wait = ActivateDialogueSentence(bye);
            tmpText.text = bye.Text;
            if (ani != null)
            {
                ani.SetTrigger("WalkedAway");
            }
            yield return new WaitForSeconds(wait);
        }

        if (ani != null)
        {
            ani.SetTrigger("Idle");
        }
        dialogueCanvas.SetActive(false);
    }

    /// <summary>
    /// Returns how long the sentence stays on screen. With a clip, this is the clip's length, and
    /// the clip is started on the AudioSource. Without one, it is 60 / dialogueSpeed seconds per
    /// space-separated word; for example, five words at speed 60 give 5 seconds.
    /// </summary>
    float ActivateDialogueSentence(DialogueSentence sentence)
    {
        float result;

        if (sentence.Sound != null)
        {
            result = sentence.Sound.length;
            audioSource.clip = sentence.Sound;
            audioSource.Play();
        }
        else
        {
            result = 60f / dialogueSpeed * sentence.Text.Split(' ').Length;
        }

        return result;
    }
}
