using UnityEngine;

/// <summary>
/// Draws its children as a blue polyline in the editor.
/// </summary>
public class CCLines : MonoBehaviour
{
    //variables
    [HideInInspector]
    public Transform[] RoutePoints;

    void Awake()
    {
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    //debug gizmos
    private void OnDrawGizmos()
    {


        Vector3 position1 = Vector3.zero;
        Vector3 position2 = Vector3.zero;
        for (int i = 0; i < transform.childCount; i++)
        {
            position1 = transform.GetChild(i).transform.position;

            // Nothing is drawn for the first child.
            if (i > 0)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(position1, position2);
            }
            position2 = position1;
        }
    }
}
