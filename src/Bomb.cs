/*
 * Runs a bomb prop that plays an appearance animation and then idles until a "Ball" trigger sets
 * it off. On detonation it collects every collider within radius of its position and treats each
 * by kind. Layer-10 objects found in GameManagers.instance.listBots are reported to botRemoved,
 * disabled, destroyed and removed from that list. "Obstacle" objects break and are destroyed, and
 * "Zombie" objects are passed to bombDamage. The bomb then turns off its own trigger, shows the
 * explosion object and destroys itself one second later.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class Bomb : MonoBehaviour {

    /// <summary>
    /// Object switched on when the bomb goes off; it lives as long as the bomb, which is destroyed
    /// 1 s later.
    /// </summary>
    [SerializeField] private GameObject explosion;
    /// <summary>
    /// Radius in world units of the blast circle, centred on the bomb's position.
    /// </summary>
    [SerializeField] private float radius = 2f;
    private SkeletonAnimation skeleton;

    /// <summary>
    /// The two delegate types share one signature; subscribers receive the affected GameObject.
    /// </summary>
    public delegate void RemoveBot(GameObject go);

    public delegate void BombDamage(GameObject go);

    /// <summary>
    /// Static, so subscribers hear from every bomb; invoked with the bot's object just before that
    /// bot is taken out of listBots.
    /// </summary>
    public static RemoveBot botRemoved;
    /// <summary>
    /// Invoked once for each "Zombie"-tagged collider inside the blast radius.
    /// </summary>
    public static BombDamage bombDamage;

    private MeshRenderer rend;

    private void Awake() {
        // Cached so DelayView can switch the mesh on 0.1 s after Start.
        rend = GetComponent<MeshRenderer>();
    }

    private void Start() {
        skeleton = GetComponent<SkeletonAnimation>();
        // Appearance plays once, and its Complete handler then switches track 0 to the looping
        // Idle.
        skeleton.state.SetAnimation(0, "Appearance", false).Complete += delegate {
            skeleton.state.SetAnimation(0, "Idle", true);
        };

        StartCoroutine(DelayView());
    }

    private System.Collections.IEnumerator DelayView() {
        yield return new WaitForSeconds(0.1f);
        rend.enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Ball")) {
            AkSoundEngine.PostEvent("Play_Bomb", gameObject);
            skeleton.state.SetAnimation(0, "FlayingAway", false);

            // The result can include any collider in range, the bomb's own included, so each one
            // is filtered by layer and tag below.
            Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, radius);
            if (colls.Length > 0) {
                for (int i = 0; i < colls.Length; i++) {
                    if (colls[i].gameObject.layer == 10) {
                        int indexBot =
                            GameManagers.instance.listBots.FindIndex(x => x.name.Contains(colls[i].name));
                        if (indexBot != -1) {
                            if (botRemoved != null) {
                                botRemoved(colls[i].gameObject);
                            }

                            // The bot's collider goes off at once so it can't take part in play
                            // while Disappearing runs for the 0.533 s before Destroy.
                            GameManagers.instance.listBots[indexBot].GetComponent<Collider2D>().enabled = false;
                            GameManagers.instance.listBots[indexBot].GetComponent<SkeletonAnimation>().state
                                .SetAnimation(0, "Disappearing", false);
                            Destroy(GameManagers.instance.listBots[indexBot], 0.533f);
                            // The list entry is dropped straight away, even though the object
                            // itself lives until the delayed Destroy.
                            GameManagers.instance.listBots.RemoveAt(indexBot);
                        }
                    }

                    // Checked separately from the layer test, so a layer-10 object may also be
                    // handled by its tag.
                    if (colls[i].CompareTag("Obstacle")) {
                        GameObject obst = colls[i].gameObject;
                        // The collider is disabled first, and the obstacle is destroyed only when
                        // its Broken animation completes.
                        obst.GetComponent<BoxCollider2D>().enabled = false;
                        obst.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Broken", false).Complete
                            += delegate {
                                Destroy(obst);
                            };
                    }
                    else if (colls[i].CompareTag("Zombie")) {
                        bombDamage(colls[i].gameObject);
                    }
                }
            }

            // Turning off the trigger keeps a second ball contact from detonating again during the
            // 1 s before destruction.
            GetComponent<Collider2D>().enabled = false;
            explosion.SetActive(true);
            Destroy(gameObject, 1f);
        }
    }
}
