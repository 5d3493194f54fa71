/*
 * Asset listing credit products, each with a product ID, a diaCost, an nbCredit amount, an icon
 * and a title template.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "20_Shop/credit_list_set")]
public class credit_list_sobj:ScriptableObject
{
    [Serializable]
    public class ProductInfo
    {
        public string productId;
        public int diaCost;
        public int nbCredit;
        public Sprite shopIcon;
        /// <summary>
        /// Format string whose {0} placeholder receives the count.
        /// </summary>
        public string infoTitle = "クレジット {0}個";
    }

    public List<Sprite> shopIconList;
    public List<ProductInfo> productList;
}
