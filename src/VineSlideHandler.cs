using UnityEngine;
using Autohand;

public class VineSlideHandler : MonoBehaviour
{
    //Default climbing drag
    [SerializeField] private float normalClimbingDrag = 5f;

    //player
    [SerializeField] private AutoHandPlayer player;

    //Animator
    private Animator animator;

    //init
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    //Trigger Start animation
    //To be called through animation event
    public void StartAnim()
    {
        animator.SetTrigger("VineSliding");
        // Zero climbing drag lets the player slide down the vine. EndAnim restores the default.
        player.climbingDrag = 0f;
    }

    //Trigger End animation
    //To be called through animation event
    public void EndAnim()
    {
        player.climbingDrag = normalClimbingDrag;
    }
}
