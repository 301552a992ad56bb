/// <summary>
/// Marks the handler of a widget made by Widget.Create.
/// </summary>
public interface IWidget {
}
