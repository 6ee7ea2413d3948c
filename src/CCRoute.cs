/*
 * Turns a GameObject's children into an ordered route. Awake copies each child Transform into
 * RoutePoints in hierarchy order. OnDrawGizmos draws yellow editor lines between consecutive
 * children. With no children, Awake logs a warning and leaves RoutePoints as it was.
 */
using UnityEngine;

public class CCRoute : MonoBehaviour
{
    //variables
    [Header("[simple, rough system of route]")]
    [Header("USAGE:")]
    [Header("A. ROUTE")]
    [Header("1. create new GameObject;")]
    [Header("2. add 'CCRoute' script on it;")]
    [Header("3. make children GameObjects = route points.")]
    [Space(10)]
    [Header("B. VEHICLE")]
    [Header("1. add your vehicle to scene (+rigidbody);")]
    [Header("2. add 'CCVehicle' script on it;")]
    [Header("3. add your route (see A.1.) to 'Route' slot;")]
    [Header("4. adjust intuitive params;")]
    [Header("5. DONE.")]
    [Space(10)]

    public Transform[] RoutePoints;


    void Awake()
    {
        //update information about route
        if (transform.childCount != 0)
        {
            // The array is sized once from childCount, so children added after Awake are not part
            // of the route.
            RoutePoints = new Transform[transform.childCount];
        }
        else
        {
            Debug.Log(" <color=yellow> no route points! </color>");
            return;

        }
         

        for (int i = 0; i < transform.childCount; i++)
        {
            //assign changed route
            RoutePoints[i] = transform.GetChild(i);
           
            
        }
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

            // The first child draws nothing.
            if (i > 0)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(position1, position2);
            }
            // position2 carries the previous child's position, so child i is linked to child i-1;
            // three children give two segments.
            position2 = position1;
        }
    }
}
