/*
 * Asset listing diamond shop products for Unity IAP. Each product has a product ID, separate iOS
 * and Android IDs in productIdSubscription, a ProductType, an integer price, an nbDiamond amount,
 * an icon and a title template.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
[CreateAssetMenu(menuName ="20_Shop/shop_list_set")]
public class shop_list_sobj:ScriptableObject
{
    [Serializable]
    public class ProductIdSubscription
    {
        public string ios;
        public string android;
    }

    [Serializable]
    public class ProductInfo
    {
        public string productId;

        public ProductIdSubscription productIdSubscription;

        public ProductType productType;

        public int price;
        public int nbDiamond;
        public Sprite shopIcon;
        /// <summary>
        /// Format string whose {0} placeholder receives the count.
        /// </summary>
        public string infoTitle = "ダイヤ {0}個";
    }

    public List<Sprite> shopIconList;
    public List<ProductInfo> productList;
}
