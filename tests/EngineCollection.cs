using Xunit;

// Tests share the engine stand-in's static state, so they run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection {}
