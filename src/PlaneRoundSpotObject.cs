/// <summary>
/// Round coloured spot (the level buttons); a plane mesh of another shape.
/// </summary>
public class PlaneRoundSpotObject : PlaneMeshObject {
}
