/// <summary>
/// An item's weight for RandomChoiceProbability.
/// </summary>
public interface IProbability
{
    float Probability { get; }
}
