// The game's scene, built in code as the Unity editor would hold it: every script where it looks up or
// binds, prefabs kept out of the scene, blank art. Units are world units; the camera sees about 2.2 to
// each side. Layers: 8 enemies, 9 the bird, 10 bullets, 12 and 13 enemies and pipes in Ghost mode.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build is the builder Host registers for level 0. Engine.Frame calls it again whenever level 0 is
/// loaded, so each load makes a fresh set of objects. It wires every script field directly, where
/// the editor would hold serialized references.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Host.Show looks up these names with Host.Find and lists them in this order when active. Each
	/// must match an object that Build makes, because Find's Last throws when no object has the
	/// name.
	/// </summary>
	public static readonly string[] Panels = { "namepanel", "DeathPanel", "NoAdPanel", "store", "localscores", "globalscores", "settings" };

	/// <summary>
	/// The position is set after the parent, so x and y are world coordinates. For example, a child
	/// of the camera at (1.2, 1.2) given x -3.99 ends up with a local offset of -5.19.
	/// </summary>
	static GameObject Make(string name, string tag = "Untagged", GameObject parent = null, float x = 0, float y = 0)
	{
		var go = new GameObject(name) { tag = tag };
		go.transform.parent = parent?.transform;
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// The box is centred on the object. A trigger box reports OnTriggerEnter2D instead of
	/// OnCollisionEnter2D. The object is returned so that calls can chain.
	/// </summary>
	static GameObject Solid(GameObject go, float width, float height, bool trigger = false)
	{
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		return go;
	}

	/// <summary>
	/// Returns the body rather than the object, so it cannot be chained inside the other helpers.
	/// </summary>
	static Rigidbody2D Body(GameObject go, float mass, float gravityScale, float drag)
	{
		var rb = go.AddComponent<Rigidbody2D>();
		rb.mass = mass;
		rb.gravityScale = gravityScale;
		rb.drag = drag;
		return rb;
	}

	static GameObject Label(string name, GameObject parent = null, string text = "", string tag = "Untagged")
	{
		var go = Make(name, tag, parent);
		go.AddComponent<Text>().text = text;
		return go;
	}

	/// <summary>
	/// An inactive object gets no Start, Update or physics messages, and GameObject.Find does not
	/// see it until something sets it active.
	/// </summary>
	static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Engine.Prefab takes the object's tree out of the scene as it stands at that moment. Children
	/// added afterwards stay in the scene unless Engine.Prefab is called again, as it is for the
	/// enemy.
	/// </summary>
	static GameObject Prefab<T>(string name, string tag, float size, bool trigger) where T : MonoBehaviour, new()
	{
		var go = Solid(Make(name, tag), size, size, trigger);
		go.AddComponent<T>();
		return Engine.Prefab(go);
	}

	public static void Build()
	{
		// The bird, on layer 9, passes through its own bullets on layer 10 and through the
		// Ghost-mode layers 12 and 13, with no contact messages.
		Physics2D.IgnoreLayerCollision(9, 10);
		Physics2D.IgnoreLayerCollision(9, 12);
		Physics2D.IgnoreLayerCollision(9, 13);

		// Prefabs.
		var bullet = Prefab<BulletScript>("Bullet", "Bullet", 0.1f, false);
		bullet.layer = 10;
		// With gravity scale 0 and drag 0, a bullet keeps whatever velocity it is given.
		Body(bullet, 1, 0, 0);
		var coin = Prefab<Coins>("Coin", "Coin", 0.2f, true);
		GameObject[] runes = { Prefab<GodScript>("GodRune", "Rune", 0.25f, true), Prefab<GhostScript>("GhostRune", "Rune", 0.25f, true), Prefab<SlowMoScript>("SlowMoRune", "Rune", 0.25f, true) };
		var enemy = Prefab<EnemyCollide>("Enemy Bird", "Enemy", 0.2f, false);
		enemy.layer = 8;
		// Gravity scale 0.4 makes the enemy fall at 0.4 × 9.81 ≈ 3.92 units/s².
		Body(enemy, 3, 0.4f, 0);
		Make("body", parent: enemy).AddComponent<Animator>();
		// The body child was made after the first Prefab call, so this second call takes it out of
		// the scene as well.
		Engine.Prefab(enemy);

		// Scenery: ground, sky and pipe holders with a trigger over the gap between "bottom" and "top".
		for (int i = 0; i < 3; i++)
		{
			// Three abutting tiles, each 2.889 wide, are centred at -2.356, 0.533 and 3.422,
			// covering x from about -3.80 to 4.87. With height 1 at y -0.4, their top is at 0.1.
			Solid(Make("Ground", "Ground", null, -2.356f + i * 2.889f, -0.4f), 2.889f, 1f);
		}
		for (int i = 0; i < 4; i++)
		{
			// Four trigger strips, each 1.91 wide, are centred at y 2.9 and abut from x -3.8 to
			// 3.84.
			Solid(Make("Sky", "Sky", null, -2.845f + i * 1.91f, 2.9f), 1.91f, 0.4f, true).AddComponent<skymover>();
		}
		for (int i = 0; i < 4; i++)
		{
			// Holders sit 1.95 apart, at x 2, 3.95, 5.9 and 7.85. The holder's trigger spans y
			// -0.6 to 3.0. The solid bottom spans -0.5 to 0.5 and the top spans 2.05 to 3.05,
			// leaving a gap of 1.55. The children repeat the holder's x because Make takes world
			// positions.
			var holder = Solid(Make("PipeHolder", "Pipe Holder", null, 2f + i * 1.95f, 1.2f), 0.6f, 3.6f, true);
			Solid(Make("bottom", "Pipe", holder, 2f + i * 1.95f, 0f), 0.4f, 1f);
			Solid(Make("top", "Pipe", holder, 2f + i * 1.95f, 2.55f), 0.4f, 1f);
		}

		// Camera, with the triggers and the spawner that move with it.
		var cam = Make("Main Camera", "MainCamera", null, 1.2f, 1.2f);
		cam.AddComponent<MainCamera>();
		var looper = Solid(Make("Looper", "Looper", cam, -3.99f, 1.2f), 0.2f, 10f, true).AddComponent<BGLooperScript>();
		looper.coinprefab = coin;
		looper.powerupprefab = runes;
		Solid(Make("Streak Ender", "Streak Ender", cam, -1.3f, 1.2f), 0.2f, 10f, true);
		Make("EnemySpawner", "Untagged", cam, 3.6f, 1.2f).AddComponent<EnemyScript>().EnemyBirdPrefab = enemy;
		Solid(Make("ShopLooper", "Untagged", cam, -4.4f, 1.2f), 0.2f, 10f, true).AddComponent<ShopLooper>();
		// ForwardLoop starts 8.8 ahead of the camera, beyond the last pipe holder at 7.85.
		Solid(Make("ForwardLoop", "Untagged", cam, 10f, 1.2f), 0.2f, 10f, true).AddComponent<ForwardLoopScript>();

		// Always active: controllers and the menu's texts and buttons.
		Make("CoinsController").AddComponent<CoinsController>();
		Make("Database").AddComponent<Database>();
		var score = Label("Score", tag: "Score");
		Label("TitleText", tag: "Display");
		Label("NameText", tag: "Display");
		// GameOverText exists, but its Text starts disabled, so Host.Show leaves it out until
		// something enables it.
		Label("GameOverText", text: "Game Over", tag: "Display").GetComponent<Text>().enabled = false;
		var hiname = Label("hiname");
		var multiplier = Label("multiplier");
		Label("money").AddComponent<moneyscript>();
		// A single ErrorText object is shared by the name panel, the death panel, the global
		// scores and the reward video.
		var error = Hidden(Label("ErrorText"));
		Label("CharShopTitle", text: "Characters").GetComponent<Text>().enabled = false;
		// These buttons are created active. GameObject.Find on the following line sees only active
		// objects, so adduser must still be active when it runs.
		foreach (string button in new[] { "PlayButton", "StoreButton", "ScoresButton", "GlobalScoresButton", "ShopButton", "SettingsButton", "adduser" })
		{
			Make(button, "Menu").AddComponent<Button>();
		}
		var adduser = GameObject.Find("adduser");

		// Run HUD, shown when a run starts.
		var warning1 = Hidden(Make("warning1", x: 710, y: 266));
		warning1.AddComponent<CanvasGroup>();
		var warning2 = Hidden(Make("warning2", x: 236, y: 266));
		warning2.AddComponent<CanvasGroup>();
		var goldbar = Hidden(Make("GoldBar"));
		goldbar.AddComponent<GoldProgress>();
		var bulletbar = Hidden(Make("BulletBar"));
		bulletbar.AddComponent<BulletProgress>();
		var fireball = Hidden(Make("fireball"));
		fireball.AddComponent<AmmoScript>();
		var progressbar = Hidden(Make("ProgressBar"));
		progressbar.AddComponent<Progress>();

		// Panels.
		var namepanel = Hidden(Make("namepanel"));
		var name = namepanel.AddComponent<Name>();
		// NameInput is the Text that Host's type command fills; it is handed to Name as textobj.
		name.textobj = Label("NameInput", namepanel);
		name.namepanel = namepanel;
		name.ErrorText = error;
		name.adduser = adduser;
		name.hiname = hiname;

		var deathpanel = Hidden(Make("DeathPanel"));
		var noadpanel = Hidden(Make("NoAdPanel"));
		var death = deathpanel.AddComponent<DeathCode>();
		death.panel = deathpanel;
		death.NoAdPanel = noadpanel;
		death.ErrorText = error;

		var store = Hidden(Make("store"));
		store.AddComponent<Store>().panel = store;
		store.AddComponent<Upgrades>();
		store.AddComponent<FireballUpgrades>();
		foreach (string upgrade in new[] { "GodModeUpgrade", "GhostModeUpgrade", "SlowMoUpgrade", "CooldownUpgrade", "ReloadUpgrade", "FireCapacityUpgrade" })
		{
			// Each upgrade object holds its own Name and Cost labels. As a result, six objects
			// share each of those names, and Host.Find would return only the last one made.
			var button = Make(upgrade, parent: store);
			Label("Name", button);
			Label("Cost", button);
		}

		var localscores = Hidden(Make("localscores"));
		var local = localscores.AddComponent<Highscores>();
		local.panel = localscores;
		local.highscores = new GameObject[5];
		var globalscores = Hidden(Make("globalscores"));
		var global = globalscores.AddComponent<GlobalHighscores>();
		global.panel = globalscores;
		global.ErrorText = error;
		// globaltab is made before localtab, so localtab is the last child at first. Host.Show
		// reports the last child as the one in front.
		global.globalhigh = Make("globaltab", parent: globalscores);
		global.localhigh = Make("localtab", parent: globalscores);
		global.highscores = new GameObject[5];
		// Each list has five rows. Local rows go under localscores and global rows under
		// globaltab, so hiding globaltab also hides its rows.
		for (int i = 0; i < 5; i++)
		{
			local.highscores[i] = Label("local" + (i + 1), localscores);
			global.highscores[i] = Label("global" + (i + 1), global.globalhigh);
		}

		var settings = Hidden(Make("settings"));
		settings.AddComponent<Settings>().panel = settings;
		// Host's toggle command flips this Toggle's isOn.
		var toggle = Make("ControlToggle", parent: settings);
		toggle.AddComponent<Toggle>();
		toggle.AddComponent<ToggleScript>();

		// Character shop: its art, labels and buttons stay disabled until it opens.
		var shop = Make("charshop");
		var charshop = shop.AddComponent<CharShop>();
		charshop.exit = Make("exit", parent: shop);
		charshop.exit.AddComponent<Image>().enabled = false;
		charshop.models = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			var model = charshop.models[i] = Make("shopmodel" + i, parent: shop, x: 0.6f + i * 1.2f, y: 1.2f);
			model.AddComponent<Animator>();
			model.AddComponent<SpriteRenderer>().enabled = false;
			Label("label" + i, model).GetComponent<Text>().enabled = false;
			Make("SetButton", parent: model).AddComponent<Image>().enabled = false;
			Make("BuyButton", parent: model).AddComponent<Image>().enabled = false;
		}

		// The ad that revives.
		var reward = Make("RewardVideo").AddComponent<RewardVideo>();
		reward.panel = deathpanel;
		reward.ErrorText = error;

		// The bird, its two models and the menu's bobbing bird.
		var bird = Solid(Make("Bird", "Player", null, 0f, 1.2f), 0.15f, 0.15f);
		bird.layer = 9;
		Body(bird, 1, 0, 1);
		var move = bird.AddComponent<BirdMove>();
		move.sprites = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			// The models are children placed at the bird's own position. flyobj is made at the
			// same point but is not a child, so it does not follow the bird.
			move.sprites[i] = Make("model" + i, parent: bird, x: 0f, y: 1.2f);
			move.sprites[i].AddComponent<SpriteRenderer>();
			move.sprites[i].AddComponent<Animator>();
		}
		move.flyobj = Make("flyobj", x: 0f, y: 1.2f);
		move.maincam = cam;
		move.namepanel = namepanel;
		move.hiname = hiname;
		move.addnameobj = adduser;
		move.BulletPrefab = bullet;
		move.BulletBar = bulletbar;
		move.fireball = fireball;
		move.warning1 = warning1;
		move.warning2 = warning2;
		move.ProgressBar = progressbar;
		move.GoldBar = goldbar;
		move.DeathPanel = deathpanel;
		move.NoAdPanel = noadpanel;
		move.multiplierObj = multiplier;
		move.cointext = Label("CoinText", noadpanel);
		move.enemytext = Label("EnemyText", noadpanel);
		move.pipetext = Label("PipeText", noadpanel);
		move.ErrorText = error;
		score.transform.position = new Vector3(1.8f, 2.2f, -2f);
	}
}
