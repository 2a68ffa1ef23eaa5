using UnityEngine;

public static class CSRandom
{
    // A random int from the lower to the higher bound, both included.
    public static int Range(int a, int b)
    {
        return Random.Range(System.Math.Min(a, b), System.Math.Max(a, b) + 1);
    }
}
