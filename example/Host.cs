// The host's part of Unity for the game: registers the scene as level 0, runs frames, and turns typed
// commands into taps, button presses, typed text, toggles and the network state.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
	public Host(string prefsFile, string logFile)
	{
		Engine.Register(0, Scene.Build);
		Engine.Start(prefsFile, logFile);
	}

	/// <summary>Runs one command; returns what it prints.</summary>
	public string Do(string line)
	{
		string[] words = line.Trim().Split(' ', 3);
		string arg = words.Length > 1 ? words[1] : "";
		string rest = words.Length > 2 ? words[2] : null;
		try
		{
			switch (words[0])
			{
				case "frames":
					for (int i = int.Parse(arg); i > 0; i--) Engine.Frame();
					return "";
				case "tap":
					Engine.Tap(new Vector2(Screen.width * (arg == "left" ? 0.25f : 0.75f), Screen.height / 2f));
					return "";
				case "press":
					return Press(arg.Split('.')[0], arg.Split('.')[1], rest);
				case "type":
					Find(arg).GetComponent<Text>().text = rest ?? "";
					return "";
				case "toggle":
					var toggle = Find(arg).GetComponent<Toggle>();
					toggle.isOn = !toggle.isOn;
					return "";
				case "net":
					Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
					return "";
				case "show":
					return Show();
				case "":
					return "";
			}
			return "unknown command: " + line + "\n";
		}
		catch (Exception e)
		{
			return "error: " + e.Message + "\n";
		}
	}

	/// <summary>A scene object by name, active or not; the newest where a reload kept an older one.</summary>
	public static GameObject Find(string name) => Object.FindObjectsOfType(typeof(GameObject), true).Cast<GameObject>().Last(g => g.name == name);

	/// <summary>A button's OnClick: a public method of the scene's component of that type, or SetActive of an object.</summary>
	string Press(string target, string method, string arg)
	{
		if (method == "SetActive")
		{
			Find(target).SetActive(bool.Parse(arg));
			return "";
		}
		Type type = typeof(BirdMove).Assembly.GetType(target) ?? throw new ArgumentException("no script " + target);
		Component component = (Component)Object.FindObjectsOfType(type, true).Last();
		try
		{
			type.GetMethod(method).Invoke(component, arg == null ? null : new object[] { int.Parse(arg) });
		}
		catch (TargetInvocationException e)
		{
			// As in Unity, an exception in a button's handler is logged and the game goes on.
			Debug.LogError(e.InnerException);
		}
		return "";
	}

	/// <summary>The screen as text: texts, warnings, OnGUI boxes, buttons and images, the bird, and the open panels.</summary>
	public static string Show()
	{
		var o = new StringBuilder();
		string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
		foreach (Text t in Object.FindObjectsOfType(typeof(Text), false).Cast<Text>().Where(t => t.enabled))
		{
			o.Append(t.transform.parent == null ? "" : t.transform.parent.name + "/").Append(t.name).Append(": ").AppendLine(t.text.Replace("\n", " "));
		}
		foreach (CanvasGroup c in Object.FindObjectsOfType(typeof(CanvasGroup), false))
		{
			o.AppendLine(c.name + ": alpha " + F(c.alpha) + " at (" + F(c.transform.position.x) + ", " + F(c.transform.position.y) + ")");
		}
		o.AppendLine("bars: " + string.Join(" ", Engine.Boxes.Select(b => F(b.x) + "," + F(b.y) + " " + F(b.width) + "x" + F(b.height))));
		o.AppendLine("buttons: " + string.Join(" ", Object.FindObjectsOfType(typeof(Button), false).Cast<Button>().Select(b => b.name + (b.enabled ? "" : "(off)"))));
		o.AppendLine("images: " + string.Join(" ", Object.FindObjectsOfType(typeof(Image), false).Cast<Image>().Where(i => i.enabled).Select(i => i.transform.parent.name + "/" + i.name)));
		var bird = GameObject.FindGameObjectWithTag("Player");
		if (bird != null)
		{
			Vector2 v = bird.GetComponent<Rigidbody2D>().velocity;
			o.AppendLine("Player: " + string.Join(" ", bird.GetComponentsInChildren<SpriteRenderer>().Where(s => s.enabled).Select(s => s.name)) + " at (" + F(bird.transform.position.x) + ", " + F(bird.transform.position.y) + ") velocity (" + F(v.x) + ", " + F(v.y) + ")");
		}
		// The tab drawn last is the one in front.
		o.AppendLine("panels: " + string.Join(" ", Scene.Panels.Select(Find).Where(p => p.activeInHierarchy)
			.Select(p => p.name == "globalscores" ? p.name + "(" + p.transform.Cast<Transform>().Last().name + " in front)" : p.name)));
		return o.ToString();
	}
}
