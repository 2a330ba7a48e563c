/*
 * SaveItem is the key and purchase state stored in the save. Item is an inspector catalog entry
 * with read-only properties, except Storage, which Data sets on clones made by Clone. Storage
 * ignores NotPurchased, so a purchased item cannot be set back by assignment.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Debug = UnityEngine.Debug;
using SmartLocalization;

public partial class GameManager : MonoBehaviour
{
    [System.Serializable]
    public class SaveItem
    {
        public string key;
        public Item.TypePurchase typePurchase;
    }

    [Serializable]
    public class Item
    {
        [SerializeField]
        private string _Name;
        [SerializeField]
        private string _Discription;
        [SerializeField]
        private string _key;
        [SerializeField]
        private GameObject _Prefab;
        [SerializeField]
        private Sprite _Sprite;
        [SerializeField]
        [Range(0, 10000)]
        private int _Price;
        [SerializeField]
        [Range(0, 100)]
        private int _Level;
        [SerializeField]
        private TypeItem _Type;
        [SerializeField]
        private TypePurchase _Storage;
        [SerializeField]
        private GameObject _UI;

        public string Name { get { return _Name; } }
        public string Discription { get { return _Discription; } }
        public string Key { get { return _key; } }
        public GameObject Prefab { get { return _Prefab; } }
        public Sprite Sprite { get { return _Sprite; } }
        public int Price { get { return _Price; } }
        public int Level { get { return _Level; } }
        public TypeItem Type { get { return _Type; } }
        /// <summary>
        /// Only NotDressed and Dressed are accepted; assigning NotPurchased leaves the current
        /// value unchanged.
        /// </summary>
        public TypePurchase Storage
        {
            get { return _Storage; }
            set
            {
                if (value != TypePurchase.NotPurchased)
                {
                    _Storage = value;
                }
            }
        }
        public GameObject UI { get { return _UI; } }

        public enum TypeItem : int
        {
            Central,

            Lateral,

            Extreme,

            Passive,

            External,
            Skin
        }

        public enum TypePurchase : int
        {
            NotPurchased,

            NotDressed,

            Dressed,
        }

        /// <summary>
        /// Memberwise copy: references are shared and Storage is copied per item.
        /// </summary>
        public Item Clone()
        {
            return (Item)MemberwiseClone();
        }
    }
}
