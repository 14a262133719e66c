/*
 * The shop panel's open state is IsOpen. Opening and closing it tell GameManager, and closing also
 * raises onCloseShop. Buying and restoring no-ads share one callback, which tells GameManager only
 * when the purchase succeeded.
 */
using TalroDor.Boing;
using UnityEngine;

namespace TalroDor.Shop
{
    /// <summary>
    /// The shop and its no-ads section; while it is open, touches don't reach the game.
    /// </summary>
    public class StoreManager : MonoBehaviour
    {
        private const string noAdsProductId = "no_ads";

        public static StoreManager instance;
        public GameObject panel;

        public bool IsOpen => panel.activeSelf;

        void Awake()
        {
            instance = this;
        }

        public void Open()
        {
            panel.SetActive(true);
            FindObjectOfType<GameManager>().OnOpenShop();
        }

        public void Close()
        {
            panel.SetActive(false);
            FindObjectOfType<GameManager>().OnCloseShop();
            ListenerManager.onCloseShop.Invoke();
        }

        public void BuyNoAds()
        {
            // The product id string must match the store's product for the purchase to succeed.
            VoodooSauce.Purchase(noAdsProductId, OnNoAdsPurchase);
        }

        public void RestoreNoAds()
        {
            VoodooSauce.RestorePurchases(OnNoAdsPurchase);
        }

        private void OnNoAdsPurchase(bool purchased)
        {
            if (purchased) FindObjectOfType<GameManager>().NoAdsPurchased();
        }
    }
}
