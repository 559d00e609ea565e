using Xunit;

namespace DiceClient.Tests
{
    /// <summary>The engine stand-in keeps its objects in static state: tests that use it run one at a time.</summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }
}
