/*
 * Turns a mouse drag or the first touch into a swipe direction sent through a static event.
 * OnUpdate must be polled every frame, because button and touch phases cover only the current
 * frame. It stores the start point and, on release or touch movement, passes the offset to
 * DoEndPhase.
 */
using System;
using UnityEngine;

namespace Rhombus
{
    public class SwipeDetector
    {
        public enum SwipeDirection
        {
            None,
            Up,
            Down,
            Right,
            Left
        }
        /// <summary>
        /// Being static, this event lets subscribers hear every instance; None is sent when no
        /// direction fits.
        /// </summary>
        public static event Action<SwipeDirection> Swipe;
        private Vector2 firstPressPos;
        private Vector2 secondPressPos;
        private Vector2 currentSwipe;
        private bool isMouseDown = false;
        public Vector3 activeSwipe;

        public void OnUpdate()
        {
            if (Input.GetMouseButtonDown(0) && !isMouseDown)
            {
                isMouseDown = true;
                firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            }
            if (Input.GetMouseButtonUp(0) && isMouseDown)
            {
                isMouseDown = false;
                secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);
                DoEndPhase();
            }

            if (Input.touchCount == 0)
                return;

            if (Input.touches.Length > 0)
            {
                var t = Input.GetTouch(0);
                if (t.phase == TouchPhase.Began)
                {
                    firstPressPos = new Vector2(t.position.x, t.position.y);
                }
                // Moved counts too, so a drag raises Swipe on every frame it moves, always
                // measured from where the touch began.
                if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Ended)
                {
                    secondPressPos = new Vector2(t.position.x, t.position.y);
                    currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);
                    DoEndPhase();
                }
            }
        }

        private void DoEndPhase()
        {
            // This compares direction only: (30, 400) normalizes to about (0.075, 0.997), which
            // reads as Up, while a tap's zero offset stays zero and gives None.
            currentSwipe.Normalize();
            SwipeDirection dir = SwipeDirection.None;
            // Each band spans 30 degrees either side of its axis, and at most one band can match,
            // so drags near 45 degrees give None.
            if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
            {
                dir = SwipeDirection.Up;
            }
            if (currentSwipe.y < 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
            {
                dir = SwipeDirection.Down;
            }
            if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
            {
                dir = SwipeDirection.Left;
            }
            if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
            {
                dir = SwipeDirection.Right;
            }
            if (Swipe != null)
            {
                Swipe(dir);
            }

        }
    }
}
