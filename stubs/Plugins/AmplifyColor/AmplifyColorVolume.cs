// Stand-in for Amplify Color's AmplifyColorVolume (a colour-grading volume): holds its LUT.
using UnityEngine;

public class AmplifyColorVolume : MonoBehaviour
{
    public Texture LutTexture;
}
