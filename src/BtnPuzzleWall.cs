using UnityEngine;

public class BtnPuzzleWall : MonoBehaviour
{
    /// <summary>
    /// Movement happens in Update; these calls only set the target state.
    /// </summary>
    [SerializeField] bool activeWall = true;
    [SerializeField] float minYValue = -12.91846f;
    [SerializeField] float maxYValue = 17.08f;
    [SerializeField] float wallMovementSpeed = 20f;
    
    public void ChangeState()
    {
        activeWall = !activeWall;
    }

    public void LowerWall()
    {
        activeWall = false;
    }

    private void Update()
    {
        // Clamp returns the bound exactly, so these equality checks stop the wall once it reaches
        // the end.
        if(transform.position.y == maxYValue && activeWall) { return; }//return when the wall is up and it should be up
        if (transform.position.y == minYValue && !activeWall) { return; }//return when the wall is down and it should be down


        float newY;
        if (activeWall)
        {
            // World-space Y, moving at wallMovementSpeed units per second. At 20, the roughly
            // 30-unit default range takes about 1.5 s.
            newY = Mathf.Clamp(transform.position.y + Time.deltaTime * wallMovementSpeed, minYValue, maxYValue);
        }
        else
        {
            newY = Mathf.Clamp(transform.position.y - Time.deltaTime * wallMovementSpeed, minYValue, maxYValue);
        }

        transform.position = new Vector3(transform.position.x, newY, transform.position.z);
    }
}
