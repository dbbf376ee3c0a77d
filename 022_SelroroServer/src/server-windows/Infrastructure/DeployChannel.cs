namespace Selroro.Server.Infrastructure;

/// <summary>The values of config's deploy_channel: the test channel talks to the test identity server.</summary>
public static class DeployChannel
{
    public const string Test = "test";
}
