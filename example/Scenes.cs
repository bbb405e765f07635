/*
 * Builds the Loading and Main scenes in code, registering a builder for each scene index. Each
 * builder creates objects and components directly, wiring some fields by hand. Fill then gives
 * every still-empty public object field a child of its own, so the scripts find their references.
 * Fields set before Fill are kept, and listeners on controls that Fill creates are added only
 * after Fill. BuildMain reads the Shop and Building sheets to size the sprite list and the shop
 * rows.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The two scenes of the game, built from its scripts as the editor's scene files held them.
public static class Scenes
{
    public static void Register()
    {
        // Index 0 is the scene Program loads first.
        Engine.RegisterScene(0, "Loading", BuildLoading);
        Engine.RegisterScene(1, "Main", BuildMain);
    }

    static void BuildLoading()
    {
        var canvas = Go("Canvas", null, typeof(Canvas)).transform;
        var loading = Add<LoadingPanel>(canvas);
        // Set before Fill, so Fill leaves buttons and btnGoogle alone and puts them under this
        // object.
        loading.buttons = Go("buttons", loading.transform);
        loading.btnGoogle = Go("btnGoogle", loading.buttons.transform, typeof(Button));
        // These buttons have no field and exist only as children.
        Go("btnFacebook", loading.buttons.transform, typeof(Button));
        Go("btnGuest", loading.buttons.transform, typeof(Button));
        Fill(loading);
        // The AudioSource is added first so that SoundManager's Awake finds it with GetComponent.
        Go("SoundManager", null, typeof(AudioSource)).AddComponent<SoundManager>();
        // Popup makes a "Box" child, under which Fill places the popup's fields.
        Fill(Popup<MessagePopup>(canvas));
    }

    static void BuildMain()
    {
        // Read through the game's own sheet reader (row 0 the header; Shop's type in column 1, Building's icon in
        // column 6, floor count in 7 and floor sprites from 8).
        int[] shop = Rows("Shop"), building = Rows("Building");
        // Counts the rows per shop type by comparing column 1's text with the enum name. If four
        // rows say "Gems", types[1] is 4.
        var types = new[] { ShopData.eType.Rolls, ShopData.eType.Gems, ShopData.eType.Top }
            .Select(t => shop.Count(r => GoogleDocAPI.GetValue<string>("Shop", r, 1) == t.ToString())).ToArray();
        // Each shop sprite array gets as many entries as there are rows of that type.
        var sprites = Fill(Add<SpriteManager>(null), "ListLine:2", "ShopRolls:" + types[0], "ShopGems:" + types[1], "ShopTop:" + types[2], "RankingBar:3");
        sprites.Atlas = new[] { "Atlas/flags" };
        // For each building row, takes the icon in column 6, then its floor sprites. A row with 3
        // floors reads columns 6, 8, 9 and 10. Distinct drops keys shared by several rows.
        sprites.Sprites = building.SelectMany(r => Enumerable.Range(8, Floors(r)).Prepend(6).Select(c => GoogleDocAPI.GetValue<string>("Building", r, c)))
            .Concat(new[] { "but_pull", "but_stay" }).Distinct().Select(k => new SpriteManager.SpriteData(k, Sprite.Blank(k))).ToArray();
        Fill(Add<DataManager>(null));
        Fill(Add<TimeManager>(null));
        Go("SoundManager", null, typeof(AudioSource)).AddComponent<SoundManager>();
        Fill(Add<AdMob>(null));
        Fill(Add<AdsManager>(null));
        Fill(Add<BillingManager>(null));
        Fill(Add<TapjoyHandler>(null));
        // Six texture arrays of five entries each.
        Fill(Add<RoomManager>(null), "texWhite:5", "texBlack:5", "texGold:5", "texRed:5", "texGreen:5", "texViolet:5");
        // The tag lets Camera.main find this camera.
        Go("Main Camera", null, typeof(Camera)).tag = "MainCamera";

        // The tutorial overlay has a canvas of its own, drawn above the game and woken before it.
        var overlay = Go("TutorialCanvas", null, typeof(Canvas)).transform;
        // Order 1 draws this canvas above canvases left at the default order 0.
        overlay.GetComponent<Canvas>().sortingOrder = 1;
        Fill(Go("TutorialPopup", overlay, typeof(Image)).AddComponent<TutorialPopup>());

        var canvas = Go("Canvas", null, typeof(Canvas)).transform;
        var game = Add<GamePanel>(canvas);
        game.tmRooms = Go("tmRooms", game.transform).transform;
        for (int i = 0; i < GamePanel.ROOMS; i++)
        {
            // Rooms are named Room00, Room01 and so on through GamePanel.ROOMS - 1.
            var room = Add<UIRoom>(game.tmRooms, "Room" + i.ToString("00"));
            // The room image carries a CanvasGroup as well.
            room.imgRoom = Go("imgRoom", room.transform, typeof(Image), typeof(CanvasGroup)).GetComponent<Image>();
            room.imgIcon = Add<Image>(room.imgRoom.transform, "imgIcon");
            room.txtValue = Add<Text>(room.imgRoom.transform, "txtValue");
        }
        game.btnAdBonus = Go("btnAdBonus", game.transform, typeof(Button));
        // The ad bonus button starts hidden.
        game.btnAdBonus.SetActive(false);
        game.txtAdBonus = Add<Text>(game.btnAdBonus.transform, "txtAdBonus");
        game.btn30Days = Add<Button>(game.transform, "btn30Days");
        game.txt30Days = Add<Text>(game.btn30Days.transform, "txt30Days");
        // texDice gets 10 entries. imgHand gets three inactive children; listLeague and
        // imgMisstionNoti are created inactive.
        Fill(game, "texDice:10", "imgHand:3-", "listLeague-", "imgMisstionNoti-");
        // btnAuto is created by Fill, so the listener can only be added after it.
        game.btnAuto.onValueChanged.AddListener(game.OnBtnAuto);

        var dice = Add<UIDice>(canvas);
        var die = Go("Dice", dice.transform, typeof(Rigidbody), typeof(MeshRenderer));
        (dice.tmDice, dice.bodyDice, dice.renderer) = (die.transform, die.GetComponent<Rigidbody>(), die.GetComponent<Renderer>());
        // Six collider children named 1 to 6 on the "Dice" layer, one per face.
        for (int i = 1; i <= 6; i++) Go(i.ToString(), die.transform, typeof(BoxCollider)).layer = LayerMask.NameToLayer("Dice");
        (dice.dicePosition, dice.posPower, dice.anglePower) = (new Vector3(2f, -3f, 0f), new[] { new Vector2(-100, 0), new Vector2(0, 100), new Vector2(100, 0) }, new[] { 45f, -45f });
        Fill(dice, "matDice:10");
        // Fill returns the Player, whose object also gets a VFXSorter.
        Fill(Add<Player>(canvas), "texPlayer:10").gameObject.AddComponent<VFXSorter>();

        var buildings = Add<BuildingPanel>(canvas);
        // The prefab is made through Engine.Prefab and only its item script is wired here.
        var cell = buildings.prefab = Engine.Prefab("UIBuildingItem").AddComponent<UIBuildingItem>();
        cell.imgLock = Add<Image>(cell.transform, "imgLock");
        cell.txtPrice = Add<Text>(cell.imgLock.transform, "txtPrice");
        // Sized to the largest floor count of any building row.
        Fill(cell, "imgFloors:" + building.Max(Floors));
        Fill(buildings, "imgHand:2-");

        var pvp = Add<PVPPanel>(canvas);
        pvp.select = Go("select", pvp.transform);
        // Two dice buttons with no field of their own.
        for (int i = 0; i < 2; i++) Go("btnDice" + i, pvp.select.transform, typeof(Button));
        pvp.result = Go("result", pvp.transform);
        pvp.imgResult = Add<Image>(pvp.result.transform, "imgResult");
        pvp.txtResult = Add<Text>(pvp.result.transform, "txtResult");
        pvp.safes = Add<CanvasGroup>(pvp.transform, "safes");
        pvp.imgSafes = new[] { Add<Image>(pvp.safes.transform, "imgSafe0"), Add<Image>(pvp.safes.transform, "imgSafe1") };
        pvp.prefab = Cell<UIPVPProfileItem>();
        Fill(pvp, "texSafe:3", "texResult:2");

        var ranking = Add<RankingPanel>(canvas);
        ranking.prefab = Cell<UIRankingItem>();
        // Fill creates three toggles; the ToggleGroup on the panel makes them exclusive.
        var tabs = Fill(ranking, "buttons:3").gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < 3; i++)
        {
            // Copies the index so each listener captures its own value; the loop variable itself
            // is shared by all iterations.
            int k = i;
            (ranking.buttons[i].isOn, ranking.buttons[i].group) = (i == RankingPanel.Current, tabs);
            // Only the turn-on event switches tabs, so the toggle turning off does not call
            // OnBtnTab a second time.
            ranking.buttons[i].onValueChanged.AddListener(on => { if (on) ranking.OnBtnTab(k); });
        }

        var chat = Fill(Add<ChatPanel>(canvas));
        // Both input fields come from Fill, so their listeners are added afterwards.
        chat.inputMessage.onEndEdit.AddListener(chat.OnChatSubmit);
        chat.inputNickname.onEndEdit.AddListener(chat.OnNicknameSubmit);
        var message = Go("UIMessage", canvas, typeof(CanvasGroup)).AddComponent<UIMessage>();
        // Set before Fill, so Fill keeps this CanvasGroup and makes no child for it.
        message.group = message.GetComponent<CanvasGroup>();
        Fill(message);

        Fill(Popup<AdPopup>(canvas), "imgClose-");
        Fill(Popup<PVPAdPopup>(canvas), "imgClose-");
        Fill(Popup<BuildingUpgradePopup>(canvas), "txtLevel:2", "txtIncome:2", "txtCapacity:2");
        Fill(Popup<CouponPopup>(canvas));
        var daily = Popup<DailyPopup>(canvas);
        daily.prefab = Cell<UISlotItem>();
        // "Box" exists because Popup created it.
        daily.moreSpins = Go("moreSpins", daily.transform.Find("Box"));
        daily.txtMoreSpins = Add<Text>(daily.moreSpins.transform, "txtMoreSpins");
        // The scroller comes from Fill; it is made to loop afterwards.
        Fill(daily).scroller.loop = true;
        var dev = Popup<DevPopup>(canvas);
        dev.prefab = Cell<UIDevItem>();
        Fill(dev);
        Fill(Popup<EventPopup>(canvas));
        Fill(Popup<ExitPopup>(canvas));
        var invite = Popup<InvitePopup>(canvas);
        invite.prefab = Cell<UIInviteItem>();
        Fill(invite);
        Fill(Popup<ItemUpgradePopup>(canvas), "txtLevel:2", "txtIncome:2", "txtCapacity:2", "txtTitle:4", "imgHand-");
        var mission = Popup<MissionPopup>(canvas);
        var task = Engine.Prefab("UIMissionItem").AddComponent<UIMissionItem>();
        task.btnReward = Add<Button>(task.transform, "btnReward");
        task.txtReward = Add<Text>(task.btnReward.transform, "txtReward");
        // Fill returns the item itself, with five star children, and it becomes the mission
        // prefab.
        mission.prefab = Fill(task, "imgStars:5");
        Fill(mission);
        var option = Fill(Popup<OptionPopup>(canvas), "btnToggles:3", "btnLogin:2", "btnLogout:2", "btnGameService:2");
        // The three toggles come from Fill, so these listeners follow it.
        option.btnToggles[0].onValueChanged.AddListener(option.OnBtnBGM);
        option.btnToggles[1].onValueChanged.AddListener(option.OnBtnSound);
        option.btnToggles[2].onValueChanged.AddListener(option.OnBtnNotification);
        // Fill made plain GameObjects for these arrays; each one gets a Button here.
        foreach (var b in option.btnLogin.Concat(option.btnLogout)) b.AddComponent<Button>(); // sign in / out: [0] Google, [1] Facebook
        Fill(Popup<ProfilePopup>(canvas), "imgCar:2", "txtCarName:2", "txtCarDesc:2", "nextCar:2", "imgHand-");
        var share = Fill(Popup<SharePopup>(canvas), "tmPoints:2");
        (share.tmPoints[0].localPosition, share.tmPoints[1].localPosition) = (new Vector3(-2.5f, 2f, 0), new Vector3(2.5f, -2f, 0)); // the shared area's corners
        var shopPopup = Popup<ShopPopup>(canvas);
        var box = shopPopup.transform.Find("Box");
        // The prefab row and the fixed rows share ShopItem's layout.
        shopPopup.prefab = ShopItem(Engine.Prefab("UIShopItem"));
        shopPopup.freeCharge = ShopItem(Go("freeCharge", box));
        shopPopup.itemMoney = new[] { ShopItem(Go("itemMoney0", box)), ShopItem(Go("itemMoney1", box)) };
        shopPopup.tmItems = Go("tmItems", box).transform;
        // Builds as many item rows as the smallest type count. Counts of 4, 6 and 3 give three
        // rows.
        for (int i = 0; i < types.Min(); i++) ShopItem(Go("item" + i, shopPopup.tmItems));
        Fill(shopPopup);
        Fill(Popup<MessagePopup>(canvas));

        var waypoints = Fill(Add<WaypointParticle>(null), "waypoints:4");
        waypoints.speed = 200f;
        // Places the points at (-300,400), (300,400), (300,-400) and (-300,-400), one at each
        // corner in turn.
        for (int i = 0; i < 4; i++) waypoints.waypoints[i].localPosition = new Vector3(i % 3 == 0 ? -300 : 300, i < 2 ? 400 : -400, 0);
        Fill(Add<AndroidBackButton>(null));
    }

    // A GameObject under parent (a root when null) with these components; every transform is a RectTransform.
    static GameObject Go(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the child keeps its local values instead of being shifted
        // to hold its world position.
        go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// The object is named after the type unless a name is given.
    /// </summary>
    static T Add<T>(Transform parent, string name = null) where T : Component => Go(name ?? typeof(T).Name, parent).AddComponent<T>();

    static T Popup<T>(Transform parent) where T : Component
    {
        var go = Go(typeof(T).Name, parent);
        // "Box" exists before the component is added, so Fill puts the popup's fields under it.
        Go("Box", go.transform);
        return go.AddComponent<T>();
    }

    // A shop row: its price and gem mark sit on its buy button.
    static UIShopItem ShopItem(GameObject go)
    {
        var item = go.AddComponent<UIShopItem>();
        // Set before Fill, so the price and gem can be placed on the button rather than on the
        // row.
        item.btnBuy = Go("btnBuy", item.transform, typeof(Button));
        (item.txtPrice, item.imgGem) = (Add<Text>(item.btnBuy.transform, "txtPrice"), Add<Image>(item.btnBuy.transform, "imgGem"));
        return Fill(item);
    }

    // A cell or item prefab: kept out of the scene, cloned by the scripts.
    static T Cell<T>(params string[] spec) where T : Component => Fill(Engine.Prefab(typeof(T).Name).AddComponent<T>(), spec);

    // Gives every public object field still unset a child named after it, under the popup's "Box" if it has one
    // (arrays: "name:length"; "name-": inactive).
    static T Fill<T>(T c, params string[] spec) where T : Component
    {
        // Find looks only at direct children.
        var under = c.transform.Find("Box") ?? c.transform;
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Skips fields that are not Unity objects, and fields already set. SoundManager's
            // clips starts as an empty array, so it is skipped.
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type) || f.GetValue(c) != null) continue;
            // A spec matches on the name before ":" or "-", so "imgHand:3-" applies to the field
            // imgHand.
            var s = spec.FirstOrDefault(x => x.TrimEnd('-').Split(':')[0] == f.Name) ?? f.Name;
            bool active = !s.EndsWith("-");
            if (!f.FieldType.IsArray) { f.SetValue(c, Make(type, under, f.Name, active)); continue; }
            var parts = s.TrimEnd('-').Split(':');
            // An array field with no length in its spec cannot be sized and stops the build.
            if (parts.Length < 2) throw new ArgumentException(c.GetType().Name + "." + f.Name + " needs a length");
            var array = Array.CreateInstance(type, int.Parse(parts[1]));
            // Elements are named after the field plus their position: imgHand0, imgHand1, and so
            // on.
            for (int i = 0; i < array.Length; i++) array.SetValue(Make(type, under, f.Name + i, active), i);
            f.SetValue(c, array);
        }
        return c;
    }

    static object Make(Type type, Transform parent, string name, bool active)
    {
        if (type == typeof(Sprite)) return Sprite.Blank(name);
        // Materials use the Standard shader and take the field's name.
        if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
        var go = Go(name, parent);
        // Inactive entries are deactivated before any component is added.
        go.SetActive(active);
        if (type == typeof(GameObject)) return go;
        var c = go.AddComponent(type);
        // Components from the game's assembly are filled in turn, so nested references are made
        // too.
        return type.Assembly == typeof(GamePanel).Assembly ? Fill(c) : c;
    }

    // The sheet's data rows, as the game's data containers count them.
    static int[] Rows(string doc) =>
        Enumerable.Range(1, GoogleDocAPI.GetArray<string>(doc, new GDCellRange("A1", GDRanageDirection.Collumn), 0).Length).ToArray();

    /// <summary>
    /// Column 7 of the Building sheet holds the floor count.
    /// </summary>
    static int Floors(int row) => GoogleDocAPI.GetValue<int>("Building", row, 7);
}
