/*
 * LabelAnchor is a byte-backed enum of positions: four corners plus upper and lower center.
 */
namespace CodeStage.AdvancedFPSCounter.Labels
{
    public enum LabelAnchor: byte {
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight,
        UpperCenter,
        LowerCenter
    }
}
