using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Starts the game as the host does and drives it with the host's own commands.
public static class Play
{
    public static void Start(string scene = null)
    {
        Engine.Reset();
        Random.InitState(1);
        Scenes.Register();
        SceneManager.LoadScene("Preloader");
        Engine.Run(0.1f);
        if (scene != null)
        {
            Preloader.Instance.LoadNewScene(scene);
            Engine.Run(0.1f);
        }
    }

    // Runs a host command and fails on an error it reports or an exception that escaped.
    public static string Do(string line)
    {
        string output = Commands.Run(line);
        Assert.Empty(Engine.Errors);
        if (!line.StartsWith("show"))
        {
            Assert.Null(output);
        }
        return output;
    }

    public static T Find<T>() where T : Component
    {
        return Engine.Objects.SelectMany(o => o.GetComponents<T>()).LastOrDefault();
    }

    public static GameObject Named(string name)
    {
        return Engine.Objects.LastOrDefault(o => o.name == name);
    }

    public static UserConfig Config => MainRoot.Instance.userConfig;
}
