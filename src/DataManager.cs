/*
 * Fills the shared static shop, mission, building and tutorial tables from their named sheets when
 * the singleton awakes, so readers must wait until then.
 */
using UnityEngine;


public class DataManager : SSingleton<DataManager>
{
    public static ShopData Shop = new ShopData();
    public static MissionData Mission = new MissionData();
    public static BuildingData Building = new BuildingData();
    public static TutorialData Tutorial = new TutorialData();

    private void Awake() {
        Shop.Init("Shop");
        Mission.Init("Mission");
        Building.Init("Building");
        Tutorial.Init("Tutorial");
    }
}
