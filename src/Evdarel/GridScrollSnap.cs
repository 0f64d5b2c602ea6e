/*
 * Snaps a ScrollRect to the cells of a grid laid out under its content. Each setup starts a
 * coroutine that waits for the end of the frame, collects the distinct x and y local positions of
 * the active children, and gives each IGridItem its row and column. It then builds one normalized
 * scroll position per column and row. OnItemEnter, raised through HelperClass.OnSnapGrid, jumps to
 * a given row and column, and HelperClass.OnUpdateScrollSnapper reruns setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel{

	[RequireComponent(typeof(ScrollRect))]
	public class GridScrollSnap : MonoListener {

		public bool horizontal;
		public bool vertical;

		int rows;
		int columns;
		int currentHorizontalPos;
		int currentVerticalPos;

		ScrollRect scrollRect;
		RectTransform snapContainer;
		Canvas canvas;
		List<float> horizontalPositions = new List<float>();
		List<float> verticalPositions = new List<float>();

		public void Awake () {
			canvas = GetComponentInParent<Canvas> ();
			if (canvas == null) {
				Debug.LogError ("Tried to get Canvas on GridScrollSnap, but there was none on: " + gameObject);
			}
			scrollRect = GetComponent<ScrollRect> ();
			if (scrollRect == null) {
				Debug.LogError ("Tried to get ScrollRect on GridScrollSnap, but there was none on: " + gameObject);
			} else {
				snapContainer = scrollRect.content;
			}
			// Unity calls OnEnable after Awake on an active object, so the grid is measured twice
			// on first activation.
			Setup ();
		}

		public void OnEnable () {
			HelperClass.OnSnapGrid += OnItemEnter;
			HelperClass.OnUpdateScrollSnapper += Setup;
			Setup ();
		}

		public void OnDisable () {
			HelperClass.OnSnapGrid -= OnItemEnter;
            HelperClass.OnUpdateScrollSnapper -= Setup;
        }

		private void Setup () {
            StartCoroutine (GetRowsAndColumns ());
        }

        IEnumerator GetRowsAndColumns () {
			// Waiting lets this frame's layout place the children before their positions are read.
			yield return new WaitForEndOfFrame ();
			List<float> xPositions = new List<float> ();
			List<float> yPositions = new List<float> ();
			for (int i = 0; i < snapContainer.childCount; i++) {
				Transform child = snapContainer.GetChild (i);
				// Inactive children add no row or column, and exact float equality decides whether
				// two children share one.
				if (!xPositions.Contains (child.localPosition.x) && child.gameObject.activeSelf) {
					xPositions.Add (child.localPosition.x);
				}
				if (!yPositions.Contains (child.localPosition.y) && child.gameObject.activeSelf) {
					yPositions.Add (child.localPosition.y);
				}
			}
			// Descending order puts the largest x at index 0, so children at x 0, 100 and 200 get
			// columns 2, 1 and 0.
			xPositions.Sort ();
			xPositions.Reverse ();
			yPositions.Sort ();
			yPositions.Reverse ();
			for (int i = 0; i < snapContainer.childCount; i++) {
				Transform child = snapContainer.GetChild (i);
				IGridItem item = child.GetComponent<IGridItem> ();
				if (item != null) {
					// A child whose coordinate was only seen on inactive children gets -1 from
					// IndexOf.
					item.SetRowAndColumn (yPositions.IndexOf (child.localPosition.y), xPositions.IndexOf (child.localPosition.x));
				}
			}
			rows = yPositions.Count;
			columns = xPositions.Count;
			GetSnapPositions ();
		}

        private void GetSnapPositions () {
			if (rows > 0) {
                
				horizontalPositions.Clear ();
				// With one column this stores 1; with three columns it stores 1, 0.5, 0.
				for (int i = columns - 1; i >= 0; i--) {
					// Index 0 maps to normalized 1, the right or top edge, which matches column 0
					// as the largest x and row 0 as the highest y.
					scrollRect.horizontalNormalizedPosition = columns > 1 ? i / (float) (columns - 1) : 1f;
					horizontalPositions.Add (scrollRect.horizontalNormalizedPosition);
				}
			}
			if (columns > 0) {
				verticalPositions.Clear ();
				for (int i = rows - 1; i >= 0; i--) {
					scrollRect.verticalNormalizedPosition = rows > 1 ? i / (float) (rows - 1) : 1f;
					verticalPositions.Add (scrollRect.verticalNormalizedPosition);
				}
			}
			currentHorizontalPos = 0;
			currentVerticalPos = 0;
			GoToNewPos ();
		}

		private void MoveUp () {
			if (currentVerticalPos > 0) {
				currentVerticalPos--;
				GoToNewPos ();
			}
		}

		private void MoveDown () {
			if (currentVerticalPos < verticalPositions.Count - 1) {
				currentVerticalPos++;
				GoToNewPos ();
			}
		}

		private void MoveLeft () {
			if (currentHorizontalPos > 0) {
				currentHorizontalPos--;
				GoToNewPos ();
			}
		}

		private void MoveRight () {
			if (currentHorizontalPos < horizontalPositions.Count - 1) {
				currentHorizontalPos++;
				GoToNewPos ();
			}
        }

        private void GoToNewPos () {
			// An axis moves only when its flag is set and its list is built, which may not yet be
			// true before the first coroutine finishes.
			if (horizontal && horizontalPositions.Count > 0) {
				scrollRect.horizontalNormalizedPosition = horizontalPositions[currentHorizontalPos];
			}
			if (vertical && verticalPositions.Count > 0) {
				scrollRect.verticalNormalizedPosition = verticalPositions[currentVerticalPos];
            }

        }

		public void OnItemEnter (object sender, EventArgs<int, int> e) {
			// e.Value is taken as the row and e.Value2 as the column, the same order in which
			// SetRowAndColumn receives them.
			if(enabled) {
                currentVerticalPos = e.Value;
                currentHorizontalPos = e.Value2;
                GoToNewPos(); 
            }
			
		}
	}

}
