// Stand-in for the WaveLynx mobile-credential cloud: runs StandIn on 127.0.0.1.
namespace WaveLynxStandIn;

public static class Program
{
    /// <summary>
    /// wavelynx-standin --issuer ID --kid KEYID --sign-key KEY [--urls http://127.0.0.1:5085]
    /// Point the WaveLynx settings of Flex (Issuer, Kid, SignKey, CredentialUrl) at the same values
    /// and at {urls}/mc/v1.
    /// </summary>
    public static async Task<int> Main(string[] args)
    {
        string? Get(string name, string? fallback = null) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
        if (Get("--issuer") is not { } issuer || Get("--kid") is not { } kid || Get("--sign-key") is not { } signKey)
        {
            Console.Error.WriteLine("usage: wavelynx-standin --issuer ID --kid KEYID --sign-key KEY [--urls http://127.0.0.1:5085]");
            return 2;
        }
        var app = StandIn.Create(new Account(issuer, kid, signKey), Get("--urls", "http://127.0.0.1:5085")!);
        await app.StartAsync();
        Console.WriteLine("WaveLynx stand-in: CredentialUrl " + app.Urls.First() + "/mc/v1");
        await app.WaitForShutdownAsync();
        return 0;
    }
}
