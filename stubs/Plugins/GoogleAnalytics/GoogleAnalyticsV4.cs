// Stand-in for the Google Analytics v4 plug-in's tracker component (an online service); nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
}
