using System.Collections.Generic;
using Evdarel.Items;
using Evdarel.Localization;
using UnityEngine;

namespace Evdarel
{
    // One row of part icons in the hangar: all icons of the part type, the available ones, the
    // left, middle and right containers and the description of the selected part.
    public class HangarUICluster
    {
        public List<KeyValuePair<RepositoryItem, RectTransform>> ItemList;
        public List<KeyValuePair<RepositoryItem, RectTransform>> ActiveItemList;
        public Transform ContainerLeft;
        public Transform ContainerMiddle;
        public Transform ContainerRight;
        public LocalizerView PartDescription;
        public RepositoryItem CurrentlySelected;
        public RepositoryItem LastSelected;

        public HangarUICluster(List<KeyValuePair<RepositoryItem, RectTransform>> itemList, Transform left, Transform middle, Transform right, LocalizerView description, RepositoryItem selected)
        {
            ItemList = itemList;
            ActiveItemList = new List<KeyValuePair<RepositoryItem, RectTransform>>(itemList);
            ContainerLeft = left;
            ContainerMiddle = middle;
            ContainerRight = right;
            PartDescription = description;
            CurrentlySelected = selected;
        }
    }
}
