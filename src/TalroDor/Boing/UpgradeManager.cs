/*
 * Keeps one persistent upgrade manager that turns a saved upgrade level into spawned decor pieces
 * and sells the next level for diamonds. The level lives in PlayerPrefs, capped at the number of
 * UPGRADABLES, and sets both the price and how many pieces are spawned. On the first scene load
 * the first level entries are instantiated under PREFAB_DECOR. DoUpgrade charges the price, raises
 * the level, spawns the new piece and chains camera and drop tweens, blocking touch until the last
 * tween ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TalroDor.Menu;
namespace TalroDor.Boing
{
    public class UpgradeManager : MonoBehaviour
    {
        public static UpgradeManager instance;
        /// <summary>
        /// Local y at which every spawned piece rests under PREFAB_DECOR.
        /// </summary>
        private const float yDecal = 3;
        public GameObject PREFAB_DECOR;
        public List<GameObject> UPGRADABLES;
        public List<GameObject> UPGRADABLES_SPAWNED;
        public List<string> decorNames;
        public List<int> listPrice;
        [SerializeField] private int m_level;
        [SerializeField] private int m_price;
        public float price_first = 100;
        public float price_update = 100;
        public float price_mutl = 1;
        public GameObject lastActivated;
        public bool isUpgrading = false;
        float diffCamera => SmoothCamera2D.instance.z;
        public int level
        {
            get
            {
                // Read from PlayerPrefs on every access, so a missing key gives 0.
                m_level = PlayerPrefs.GetInt("UpgradeManager_level");
                return Mathf.Min(m_level, UPGRADABLES.Count());
            }
            set
            {
                m_level = value;
                // Only the stored value is capped; m_level keeps the raw value.
                PlayerPrefs.SetInt("UpgradeManager_level", Mathf.Min(m_level, UPGRADABLES.Count()));
            }
        }

        public int price
        {
            get
            {
                // Grows linearly: with 100, 100 and 1, level 3 costs 100 + 3 × 100 = 400.
                float first = price_first;
                for (int i = 0; i < level; i++)
                    first += price_update * price_mutl;
                m_price = (int)first;
                return m_price;
            }
        }

        private void Awake()
        {
            // The count includes this object, so any later copy destroys itself.
            if (FindObjectsOfType<UpgradeManager>().Length > 1) { Destroy(gameObject); return; }
            instance = this;       
            UPGRADABLES_SPAWNED = new List<GameObject>();
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            ListenerManager.onSceneLoaded.AddListener(UpdateListUpgradable);
            ListenerManager.onSceneLoaded.AddListener(ResetPositions);
            ListenerManager.onAnimFadeInEnd.AddListener(ResetPositions);
            ListenerManager.onAnimFadeOutStart.AddListener(ResetPositions);
        }

        public void ResetPositions()
        {
            foreach (var spawned in UPGRADABLES_SPAWNED)
            {
                Vector3 pos = spawned.transform.localPosition;
                pos.y = yDecal;
                spawned.transform.localPosition = pos;
            }
        }

        private void UpdateListUpgradable()
        {
            // Runs only once from the scene event; later spawns go through DoUpgrade.
            ListenerManager.onSceneLoaded.RemoveListener(UpdateListUpgradable);
            for (int i = 0; i < level; i++)
            {
                // Pieces whose name contains the entry's name count as already spawned, so each
                // entry is spawned at most once.
                if (UPGRADABLES_SPAWNED.Find(u => u.name.Contains(UPGRADABLES[i].name)))
                    continue;
                // add new
                GameObject original = UPGRADABLES[i];
                GameObject upgrade = Instantiate(original);
                upgrade.name = UPGRADABLES[i].name;
                upgrade.SetActive(true);
                UPGRADABLES_SPAWNED.Add(upgrade);
                // World position is kept, then local y is overwritten with yDecal.
                upgrade.transform.SetParent(PREFAB_DECOR.transform, true);
                Vector3 pos = upgrade.transform.localPosition;
                pos.y = yDecal;
                upgrade.transform.localPosition = pos;
                lastActivated = upgrade;
            }
            ResetPositions();
        }

        public void DoUpgrade()
        {
            if (!CanUpgrade()) return;
            if (isUpgrading) return;
            isUpgrading = true;

            GameManager gm = FindObjectOfType<GameManager>();
            if (gm == null) { isUpgrading = false; return; }
            // Price is read before level++ below, so the buyer pays the current level's price.
            gm.diamond -= price;
            Util.SetDiamond(gm.diamond);
            CanvasMenuManager.instance.diamondText.SetText(gm.diamond.ToString());
            level++;
            UpdateListUpgradable();
            EventManager.OnUnlockWorldBuilder(level);
            SmoothCamera2D.instance.enabled = false;

            // lastActivated is the piece spawned just above; the camera moves to its
            // cameraPositionZ over 1 second.
            Camera.main.transform.DOMoveZ(lastActivated.GetComponent<DecorElementOrder>().cameraPositionZ, 1)
            .OnStart(() =>
            {
                ListenerManager.onUpdateWorldBuilder.Invoke(level);
            })
            .OnUpdate(() =>
            {
                ListenerManager.doBlockTouch.Invoke(true);
            }).OnComplete(() =>
            {
            });

            lastActivated.gameObject.SetActive(false);
            // Shifted 50 local units down, then tweened back to yDecal over 2 seconds.
            lastActivated.transform.localPosition -= Vector3.up * 50;
            lastActivated.gameObject.SetActive(true);
            lastActivated.transform.DOLocalMoveY(yDecal, 2)
            // drop the spawned by upgrade
            .OnUpdate(() =>
            {
                isUpgrading = true;
                ListenerManager.doBlockTouch.Invoke(true);
            })
            .OnComplete(() =>
            {
                // Put back camera ready for next upgrade
                isUpgrading = true;
                // After the drop the camera returns to SmoothCamera2D's z.
                Camera.main.transform.DOMoveZ(diffCamera, 1)
                .OnUpdate(() =>
                {
                    isUpgrading = true;
                    ListenerManager.doBlockTouch.Invoke(true);
                })
                .OnComplete(() =>
                {
                    // Unlock everything and drop all
                    ListenerManager.onUpdateWorldBuilderDone.Invoke(level);
                    // The only place that clears isUpgrading and re-enables touch, so another
                    // upgrade waits for the full tween chain.
                    ListenerManager.doBlockTouch.Invoke(false);
                    isUpgrading = false;
                });
            });
        }

        public bool CanUpgrade()
        {
            // Outside the editor, debug builds skip the diamond check.
            if (Debug.isDebugBuild && Application.isEditor == false) { return true; }
            GameManager gm = FindObjectOfType<GameManager>();
            if (gm == null) return false;
            if (gm.diamond >= price) return true;
            return false;
        }

        /// <summary>
        /// Because level is capped at the list count, this becomes true once every entry is
        /// spawned.
        /// </summary>
        public bool sold_out => level >= UPGRADABLES.Count();
    }
}
