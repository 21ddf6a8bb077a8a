using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ScrollRect that routes its drag events to its parents which themselves are scrollrects.
/// </summary>
public class NestedScrollRect : ScrollRect
{
	private bool m_RouteToParent	= false;
    private bool m_IsScrolling      = false;

    public bool IsScrolling()
    {
        return m_IsScrolling;
    }

	/// <summary>
	/// Performs the action on each of its GameObject's ancestors that contains the component Type T
	/// and implement the interface T.
	/// </summary>
	/// <typeparam name="T">The interface type the ancestors should implement</typeparam>
	/// <param name="action">The action to perform except the current object</param>
	private void DoForParents<T>(Action<T> action) where T: IEventSystemHandler
	{
		for (Transform parent = transform.parent; parent != null; parent = parent.parent)
		{
			var components = parent.GetComponents<Component>();
			foreach (var component in components)
			{
				// Using `as` and null check would cause issues if T is a struct.
				if (component is T)
					action((T)(IEventSystemHandler)component);
			}
		}
	}

	public override void OnInitializePotentialDrag(PointerEventData data)
	{
		// Parents are primed first so they can take over the drag if it is routed to them.
		DoForParents(
			(IInitializePotentialDragHandler parent) => { parent.OnInitializePotentialDrag(data); }
		);

		//Execute own logic
		base.OnInitializePotentialDrag(data);
	}

	//If we are horizontal then pass the messages on to the parent, if we are not being handled
	public override void OnDrag(PointerEventData data)
	{
		if (m_RouteToParent)
			DoForParents(
				(IDragHandler parent) => { parent.OnDrag(data); }
			);
		else
			base.OnDrag(data);
	}

	public override void OnBeginDrag(PointerEventData data)
	{
		// A drag mostly along an axis this rect can't scroll goes to the parents for the whole
		// gesture.
		if ((!horizontal && Math.Abs(data.delta.x) > Math.Abs(data.delta.y)) ||
			(!vertical && Math.Abs(data.delta.x) < Math.Abs(data.delta.y)))
			m_RouteToParent = true;
		else
			m_RouteToParent = false;

		if (m_RouteToParent)
			DoForParents(
				(IBeginDragHandler parent) => { parent.OnBeginDrag(data); }
			);
		else
        {
			base.OnBeginDrag(data);
            m_IsScrolling = true;
        }
	}

	public override void OnEndDrag(PointerEventData data)
	{
		if (m_RouteToParent)
			DoForParents(
				(IEndDragHandler parent) => { parent.OnEndDrag(data); }
			);
		else
			base.OnEndDrag(data);

        // Both flags reset at drag end so the next drag decides routing afresh.
        m_IsScrolling   = false;
        m_RouteToParent = false;
    }
}
