namespace Assets._GarvoVoLibs.TestHelpers.Tests
{
    /// <summary>
    /// One of the client's own checks that the test runner executes in a running game.
    /// </summary>
    public interface ITest
    {
        void Execute();
    }
}
