/*
 * Applies Order as the renderer's sorting order on enable and on every inspector edit, in edit
 * mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshRendererOrder : MonoBehaviour
{
    public int Order;

    private void OnEnable()
    {
        GetComponent<Renderer>().sortingOrder = Order;
    }

    private void OnValidate()
    {
        GetComponent<Renderer>().sortingOrder = Order;
    }
}
