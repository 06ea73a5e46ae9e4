using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using VLabInteractiveAbility;

/// <summary>
/// Moves the object in the z = 0 plane under the mouse while dragging.
/// </summary>
[ActorComponentAttribute]
public class DragComponent : MonoBehaviour, IDragHandler, IBeginDragHandler
{
    Vector3 dragOffset = Vector3.zero;
    Camera mainCamera;


    void Start()
    {
    }


    void Update()
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The camera is cached on the first drag, so OnDrag depends on OnBeginDrag having run
        // first.
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        // The plane faces +z through the origin, so the drag point always has z = 0 and depth is
        // lost.
        Plane plane = new Plane(Vector3.forward, Vector3.zero);
        Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        float enter = 0;
        if (plane.Raycast(ray, out enter))
        {
            Vector3 hitPoint = ray.GetPoint(enter);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Plane plane = new Plane(Vector3.forward, Vector3.zero);
        Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        float enter = 0;
        if (plane.Raycast(ray, out enter))
        {
            Vector3 hitPoint = ray.GetPoint(enter);
            // Snaps the pivot to the cursor with no grab offset, so the object jumps on the first
            // move.
            transform.position = hitPoint;
        }
    }

    protected virtual void OnDestroy()
    {
        mainCamera = null;
    }
}
