/*
 * Builds the player's shield from a shape, an imprint and an optional emblem, picked from sprites
 * loaded out of Resources. Start picks the PlayerShield to edit (a fresh one without a
 * GameManager, otherwise the cloud save's, or a new one when that is null), draws it on
 * mainShield's child images, and fills three scroll views with one cloned button per sprite. Each
 * button click, RandomShield and SetNonEmblem change playerShield, redraw the matching child image
 * and call StoreShield, which puts the shield back on saveProgressCloud. OnDestroy then calls
 * ReadWriteProgress once as the scene closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rhombus;

namespace Rhombus
{
    public class ShieldCreator : MonoBehaviour
    {
        public Transform mainShield;
        public Transform scrollViewShape;
        public Transform scrollViewImprint;
        public Transform scrollViewEmblem;

        public Button buttonShape;
        public Button buttonImprint;
        public Button buttonEmblem;
        public Button buttonDone;

        public PlayerShield playerShield;

        /// <summary>
        /// Sprite arrays filled in Start, so RandomShield and the button handlers work only after
        /// Start has run.
        /// </summary>
        Sprite[] Shapes;
        Sprite[] ShapesHollow;
        Sprite[] Imprints;
        Sprite[] Emblems;
        /// <summary>
        /// Indexed as GetPlayerShield returns it: 0 goes to the root image and Mask, 1 to Outline,
        /// 2 to Imprint, 3 to Emblem.
        /// </summary>
        Sprite[] currentShield;

        void Start()
        {
            if (GameManager.Instance == null)
            {
                playerShield = new PlayerShield();
            }
            else
            {
                playerShield = GameManager.googleController.saveProgressCloud.playerShield;
            }

            // A null shield here means the cloud save has none yet: if a MenuPanel exists it is
            // hidden, and Done is shown so the player must finish the shield to move on to scene
            // 2.
            if (playerShield == null)
            {
                if (GameObject.Find("MenuPanel") != null)
                {
                    GameObject.Find("MenuPanel").SetActive(false);
                    buttonDone.gameObject.SetActive(true);
                    buttonDone.onClick.AddListener(() =>
                    {
                        GameManager.LoadScene(2, null);
                    });
                }

                playerShield = new PlayerShield();

            }
            else
            {
                buttonDone.gameObject.SetActive(false);
            }

            // Read before the Resources loads below, so the first drawing comes from PlayerShield
            // and not from these arrays.
            currentShield = playerShield.GetPlayerShield();

            Shapes = Resources.LoadAll<Sprite>("Textures/Shields/Shape/");
            ShapesHollow = Resources.LoadAll<Sprite>("Textures/Shields/Shape-Hollow/");
            Imprints = Resources.LoadAll<Sprite>("Textures/Shields/Imprint/");
            Emblems = Resources.LoadAll<Sprite>("Textures/Shields/Emblem/");

            mainShield.GetComponent<Image>().sprite = currentShield[0];

            // Child images are matched by GameObject name, so renaming Mask, Outline, Imprint or
            // Emblem in the prefab stops them from being drawn.
            for (int i = 0; i < mainShield.GetComponentsInChildren<Image>().Length; i++)
            {
                if (mainShield.GetComponentsInChildren<Image>()[i].name == "Mask")
                {
                    mainShield.GetComponentsInChildren<Image>()[i].sprite = currentShield[0];
                }

                if (mainShield.GetComponentsInChildren<Image>()[i].name == "Outline")
                {
                    mainShield.GetComponentsInChildren<Image>()[i].sprite = currentShield[1];
                }

                if (mainShield.GetComponentsInChildren<Image>()[i].name == "Imprint")
                {
                    mainShield.GetComponentsInChildren<Image>()[i].sprite = currentShield[2];
                }

                if (mainShield.GetComponentsInChildren<Image>()[i].name == "Emblem")
                {
                    // An Emblem of -1 or less means no emblem, and its image is hidden.
                    if (playerShield.Emblem > -1)
                    {
                        mainShield.GetComponentsInChildren<Image>()[i].enabled = true;
                        mainShield.GetComponentsInChildren<Image>()[i].sprite = currentShield[3];
                    }
                    else
                    {
                        mainShield.GetComponentsInChildren<Image>()[i].enabled = false;
                    }
                }
            }

            for (int i = 0; i < Shapes.Length; i++)
            {
                Button NewButton = Instantiate(buttonShape, scrollViewShape);

                NewButton.name = "Shape_" + Shapes[i].name;
                NewButton.GetComponent<Image>().sprite = Shapes[i];

                // Copied into locals inside the loop body because C# shares one i across all
                // iterations; each click handler therefore keeps its own sprite and number.
                Sprite MainShield = Shapes[i];
                // Outlines are paired with shapes by index, so both folders must load in the same
                // order and ShapesHollow needs at least as many sprites as Shapes.
                Sprite ShapeHollow = ShapesHollow[i];
                // The sprite name must be a plain integer, or int.Parse throws and Start stops
                // here.
                int ShieldNumber = int.Parse(Shapes[i].name);

                NewButton.onClick.AddListener(() =>
                {
                    playerShield.Shield = ShieldNumber;
                    mainShield.GetComponent<Image>().sprite = MainShield;
                    mainShield.Find("Mask").GetComponent<Image>().sprite = MainShield;
                    mainShield.Find("Outline").GetComponent<Image>().sprite = ShapeHollow;
                    StoreShield();
                });
            }

            for (int i = 0; i < Imprints.Length; i++)
            {
                Button NewButton = Instantiate(buttonImprint, scrollViewImprint);

                NewButton.name = "Imprint_" + Imprints[i].name;
                NewButton.GetComponent<Image>().sprite = Imprints[i];

                Sprite Imprint = Imprints[i];
                // As with shapes, the sprite's numeric name becomes the value saved in
                // PlayerShield.
                int ImprintNumber = int.Parse(Imprints[i].name);

                NewButton.onClick.AddListener(() =>
                {
                    playerShield.Imprint = ImprintNumber;

                    for (int j = 0; j < mainShield.GetComponentsInChildren<Image>().Length; j++)
                    {
                        if (mainShield.GetComponentsInChildren<Image>()[j].name == "Imprint")
                        {
                            mainShield.GetComponentsInChildren<Image>()[j].sprite = Imprint;
                        }
                    }
                    StoreShield();
                });
            }

            for (int i = 0; i < Emblems.Length; i++)
            {
                Button NewButton = Instantiate(buttonEmblem, scrollViewEmblem);

                NewButton.name = "Emblem_" + Emblems[i].name;
                NewButton.GetComponentInChildren<Image>().sprite = Emblems[i];

                Sprite Emblem = Emblems[i];
                int EmblemNumber = int.Parse(Emblems[i].name);

                NewButton.onClick.AddListener(() =>
                {
                    playerShield.Emblem = EmblemNumber;

                    // Every child Image is enabled, and this also turns the Emblem image back on
                    // after SetNonEmblem or a random pick of -1.
                    for (int j = 0; j < mainShield.GetComponentsInChildren<Image>().Length; j++)
                    {
                        mainShield.GetComponentsInChildren<Image>()[j].enabled = true;
                        if (mainShield.GetComponentsInChildren<Image>()[j].name == "Emblem")
                        {
                            mainShield.GetComponentsInChildren<Image>()[j].sprite = Emblem;
                        }
                    }

                    StoreShield();
                });
            }

            // Force update to make sure scroll is initialized to center the middle object
            scrollViewShape.GetComponentInParent<ScrollSnapRect>().enabled = true;
            scrollViewImprint.GetComponentInParent<ScrollSnapRect>().enabled = true;
            scrollViewEmblem.GetComponentInParent<ScrollSnapRect>().enabled = true;

            // Disable Imprint and Emblem scroll
            scrollViewImprint.GetComponentInParent<ScrollRect>().transform.parent.gameObject.SetActive(false);
            scrollViewEmblem.GetComponentInParent<ScrollRect>().transform.parent.gameObject.SetActive(false);

            // Stores once on start so that a newly made default shield is placed on the cloud save
            // even when nothing is clicked.
            StoreShield();

        }

        public void RandomShield()
        {
            // Range with int arguments leaves out the upper bound, so with 5 shapes Shield falls
            // between 0 and 4.
            playerShield.Shield = UnityEngine.Random.Range(0, Shapes.Length);
            playerShield.Imprint = UnityEngine.Random.Range(0, Imprints.Length);
            // Starting at -1 lets the random shield come out with no emblem: with 3 emblems the
            // result is -1, 0, 1 or 2.
            playerShield.Emblem = UnityEngine.Random.Range(-1, Emblems.Length);

            // The sprites are taken from GetPlayerShield again, so the redraw follows the new
            // numbers.
            currentShield = playerShield.GetPlayerShield();
            mainShield.GetComponent<Image>().sprite = currentShield[0];

            for (int i = 0; i < mainShield.GetComponentsInChildren<Image>().Length; i++)
            {
                if (mainShield.GetComponentsInChildren<Image>()[i].name == "Mask")
                {
                    mainShield.GetComponentsInChildren<Image>()[i].sprite = currentShield[0];
                }

                if (mainShield.GetComponentsInChildren<Image>()[i].name == "Outline")
                {
                    mainShield.GetComponentsInChildren<Image>()[i].sprite = currentShield[1];
                }

                if (mainShield.GetComponentsInChildren<Image>()[i].name == "Imprint")
                {
                    mainShield.GetComponentsInChildren<Image>()[i].sprite = currentShield[2];
                }

                if (mainShield.GetComponentsInChildren<Image>()[i].name == "Emblem")
                {
                    if (playerShield.Emblem > -1)
                    {
                        mainShield.GetComponentsInChildren<Image>()[i].enabled = true;
                        mainShield.GetComponentsInChildren<Image>()[i].sprite = currentShield[3];
                    }
                    else
                    {
                        mainShield.GetComponentsInChildren<Image>()[i].enabled = false;
                    }
                }
            }
            StoreShield();
        }

        /// <summary>
        /// Removes the emblem by setting Emblem to -1, the same value Start and RandomShield read
        /// as no emblem.
        /// </summary>
        public void SetNonEmblem()
        {
            playerShield.Emblem = -1;
            for (int j = 0; j < mainShield.GetComponentsInChildren<Image>().Length; j++)
            {
                if (mainShield.GetComponentsInChildren<Image>()[j].name == "Emblem")
                {
                    mainShield.GetComponentsInChildren<Image>()[j].sprite = null;
                    mainShield.GetComponentsInChildren<Image>()[j].enabled = false;
                }
            }
            StoreShield();
        }

        /// <summary>
        /// When you change something in the shield creator store the PlayerShield class in googleController file. If no googleController/GameManager active do nothing
        /// </summary>
        public void StoreShield()
        {
            // Without a GameManager (the scene run alone) edits stay in playerShield only.
            if (GameManager.Instance == null)
            {
                return;
            }

            GameManager.googleController.saveProgressCloud.playerShield = playerShield;
        }

        public void SetActiveColor(Button btn)
        {
            // Color32 takes RGBA bytes; this and SetInActiveColor differ only in the RGB values
            // given to the button's Text.
            btn.GetComponentInChildren<Text>().color = new Color32(210, 172, 011, 255);
        }

        public void SetInActiveColor(Button btn)
        {
            btn.GetComponentInChildren<Text>().color = new Color32(248, 249, 216, 255);
        }

        private void OnDestroy()
        {
            if (GameManager.Instance == null)
            {
                return;
            }

            // Runs as the creator is torn down, after the click handlers have placed the latest
            // shield on saveProgressCloud.
            GameManager.googleController.ReadWriteProgress();
        }
    }
}
