// 0~3 은 소모 아이템 (ItemManager 가 이 순서로 센다). 값은 저장 데이터에 쓰인다.
public enum EItemType
{
    Item_Undo = 0,
    Item_Constructor = 1,
    Item_Cleaner = 2,
    Item_Vaccine = 3,
    Item_Hammer = 4,
    Item_Exchanger = 5,
    Item_All = 6,
    Item_Unknown = 7,
}
