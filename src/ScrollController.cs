/*
 * Passes UI drag events on to optional callbacks. OnDraggingStateChanged gets true at drag start
 * and false at drag end, and OnDragged fires on each drag move; a null callback is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Action<bool> OnDraggingStateChanged;
    public Action OnDragged;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (OnDraggingStateChanged != null) OnDraggingStateChanged.Invoke(true);
    }

    public void OnDrag(PointerEventData data)
    {
        if (OnDragged != null) OnDragged.Invoke();
    }
    
    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnDraggingStateChanged != null) OnDraggingStateChanged.Invoke(false);
    }
}
