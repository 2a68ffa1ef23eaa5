// The start: Unity's part of loading the first scene, running frames and passing on taps and keys.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Preloader");
        Engine.Run(0.1f);
        Commands.Loop(Console.In);
    }
}
