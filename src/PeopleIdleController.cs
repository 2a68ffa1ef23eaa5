/*
 * Plays the idle or death animation on each PeopleIdle child, and raises the zombie game-over
 * event once per round.
 */
using UnityEngine;

/// <summary>
/// The crowd at the bottom of the zombie field; a zombie reaching it ends the round.
/// </summary>
public class PeopleIdleController : MonoBehaviour
{
    /// <summary>
    /// Stops several zombies from each raising game over. PeopleStart clears it for a new round.
    /// </summary>
    private bool isReached;

    public void PeopleStart()
    {
        isReached = false;
        // Children without a PeopleIdle component are skipped.
        foreach (Transform child in transform)
        {
            PeopleIdle people = child.GetComponent<PeopleIdle>();
            if (people != null)
            {
                people.SetIdleAnimation();
            }
        }
    }

    public void GameOver()
    {
        foreach (Transform child in transform)
        {
            PeopleIdle people = child.GetComponent<PeopleIdle>();
            if (people != null)
            {
                people.SetDeathAnimation();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects tagged Zombie count, and only the first one after PeopleStart.
        if (!isReached && other.CompareTag("Zombie"))
        {
            isReached = true;
            ZMManager.gameOver?.Invoke();
        }
    }
}
