/*
 * Static relay for two UI events: DoUpdateScrollSnappers raises the scroll-snapper event, SnapGrid
 * raises the grid event with vertical then horizontal values; both do nothing without subscribers.
 */
using System;
using UnityEngine;

public static class HelperClass {
	public static event Action OnUpdateScrollSnapper;
    public static event EventHandler<EventArgs<int, int>> OnSnapGrid;


    public static void DoUpdateScrollSnappers() {
        if (OnUpdateScrollSnapper != null) OnUpdateScrollSnapper();
    }

    public static void SnapGrid(object sender, int vertical, int horizontal)
    {
        if (OnSnapGrid != null) OnSnapGrid(sender, new EventArgs<int, int>(vertical, horizontal));
    }

}
