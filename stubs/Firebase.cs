// Stand-in for the Firebase SDK's Realtime Database (namespaces Firebase, Firebase.Database and
// Firebase.Unity.Editor): the server can't be had here, so this is a small working replacement inside
// the process, like Firebase's local emulator started with an import. One JSON tree per database URL;
// where the URL names a file on this machine (a file: URL or a path) the tree is imported from it at
// first use, and changes last for the run. The app's DatabaseUrl comes from the setting
// FIREBASE_DATABASE_URL. Transactions and queries answer on the main-thread context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableOther }

	public sealed class AppOptions
	{
		public string DatabaseUrl { get; internal set; }
	}

	public sealed class FirebaseApp
	{
		internal string editorDatabaseUrl;
		public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
		public AppOptions Options { get; } = new AppOptions { DatabaseUrl = Environment.GetEnvironmentVariable("FIREBASE_DATABASE_URL") };
		public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
		public static Task<DependencyStatus> FixDependenciesAsync() => Task.FromResult(CheckDependencies());
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		/// <summary>The URL that FirebaseDatabase.DefaultInstance uses.</summary>
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) => app.editorDatabaseUrl = url;
	}
}

namespace Firebase.Database
{
	public sealed class FirebaseDatabase
	{
		static readonly Dictionary<string, FirebaseDatabase> open = new Dictionary<string, FirebaseDatabase>();
		readonly string url;
		object root;
		bool imported;

		FirebaseDatabase(string url) { this.url = url; }

		public static FirebaseDatabase DefaultInstance
		{
			get
			{
				string url = FirebaseApp.DefaultInstance.editorDatabaseUrl ?? "";
				lock (open)
				{
					if (!open.TryGetValue(url, out FirebaseDatabase db)) open[url] = db = new FirebaseDatabase(url);
					return db;
				}
			}
		}

		public DatabaseReference GetReference(string path) => new DatabaseReference(this, path);

		internal object Get(string path) => Keys(path).Aggregate(Root(), Wire.Child);

		internal void Set(string path, object value) => root = With(Root(), Keys(path), 0, value);

		static string[] Keys(string path) => path.Split('/', StringSplitOptions.RemoveEmptyEntries);

		static object With(object node, string[] keys, int i, object value)
		{
			if (i == keys.Length) return Wire.Normalize(value);
			var map = Wire.Entries(node).ToDictionary(e => e.Key, e => e.Value);
			map[keys[i]] = With(Wire.Child(node, keys[i]), keys, i + 1, value);
			return Wire.Normalize(map);
		}

		object Root()
		{
			if (!imported)
			{
				imported = true;
				string path = url.StartsWith("file:") ? new Uri(url).LocalPath : url;
				if (!url.Contains("://") || url.StartsWith("file:"))
				{
					if (File.Exists(path)) root = Wire.FromJson(JsonDocument.Parse(File.ReadAllText(path)).RootElement);
				}
			}
			return root;
		}
	}

	/// <summary>Values as the wire gives them: a node keyed 0..n-1 is a list, another object a dictionary,
	/// whole numbers long, other numbers double. Normalize also makes the copy that is stored or handed out.</summary>
	static class Wire
	{
		internal static object FromJson(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return Normalize(e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value)));
				case JsonValueKind.Array: return Normalize(e.EnumerateArray().Select(FromJson).ToList());
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return Normalize(e.GetDouble());
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		internal static IEnumerable<KeyValuePair<string, object>> Entries(object node)
		{
			if (node is IDictionary<string, object> map) return map;
			if (node is IList list) return list.Cast<object>().Select((v, i) => new KeyValuePair<string, object>(i.ToString(), v));
			return Enumerable.Empty<KeyValuePair<string, object>>();
		}

		internal static object Child(object node, string key) => Entries(node).FirstOrDefault(e => e.Key == key).Value;

		internal static object Normalize(object value)
		{
			if (value is IDictionary<string, object> || value is IList)
			{
				var entries = Entries(value).Where(e => e.Value != null).Select(e => new KeyValuePair<string, object>(e.Key, Normalize(e.Value))).ToList();
				if (entries.Count == 0) return null;
				if (entries.Select((e, i) => e.Key == i.ToString()).All(b => b)) return entries.Select(e => e.Value).ToList();
				return entries.ToDictionary(e => e.Key, e => e.Value);
			}
			if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long) return Convert.ToInt64(value);
			if (value is float || value is double || value is decimal)
			{
				double d = Convert.ToDouble(value);
				return d == Math.Floor(d) && Math.Abs(d) < 9e18 ? (object)(long)d : d;
			}
			return value;
		}

		internal static Task<T> Later<T>(Func<T> work)
		{
			var done = new TaskCompletionSource<T>();
			(SynchronizationContext.Current ?? new SynchronizationContext()).Post(_ =>
			{
				try { done.SetResult(work()); }
				catch (Exception e) { done.SetException(e); }
			}, null);
			return done.Task;
		}
	}

	public class Query
	{
		internal readonly FirebaseDatabase db;
		internal readonly string path;
		string orderBy;
		int limit = -1;

		internal Query(FirebaseDatabase db, string path) { this.db = db; this.path = path; }

		public Query OrderByChild(string path) => new Query(db, this.path) { orderBy = path, limit = limit };
		public Query LimitToLast(int limit) => new Query(db, path) { orderBy = orderBy, limit = limit };

		/// <summary>The children in Firebase's order by the child key (ties by key), the last ones up to the limit.</summary>
		public Task<DataSnapshot> GetValueAsync() => Wire.Later(() =>
		{
			var children = Wire.Entries(db.Get(path))
				.OrderBy(e => orderBy == null ? null : Wire.Child(e.Value, orderBy), Comparer<object>.Create(CompareValues))
				.ThenBy(e => e.Key, Comparer<string>.Create(CompareKeys)).ToList();
			if (limit >= 0) children = children.Skip(Math.Max(0, children.Count - limit)).ToList();
			var snapshot = children.Select(e => new DataSnapshot(e.Value)).ToList();
			return new DataSnapshot(Wire.Normalize(children.ToDictionary(e => e.Key, e => e.Value)), snapshot);
		});

		static int Rank(object v) => v == null ? 0 : v is bool ? 1 : v is long || v is double ? 2 : v is string ? 3 : 4;

		static int CompareValues(object a, object b)
		{
			if (Rank(a) != Rank(b)) return Rank(a).CompareTo(Rank(b));
			if (a is bool x) return x.CompareTo((bool)b);
			if (Rank(a) == 2) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			return a is string s ? string.CompareOrdinal(s, (string)b) : 0;
		}

		static int CompareKeys(string a, string b)
		{
			bool na = int.TryParse(a, out int ia), nb = int.TryParse(b, out int ib);
			if (na && nb) return ia.CompareTo(ib);
			return na != nb ? (na ? -1 : 1) : string.CompareOrdinal(a, b);
		}
	}

	public sealed class DatabaseReference : Query
	{
		internal DatabaseReference(FirebaseDatabase db, string path) : base(db, path) { }

		/// <summary>Runs the handler on a copy of the node's value on the main-thread context, after this returns.</summary>
		public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction) => Wire.Later(() =>
		{
			var data = new MutableData { Value = Wire.Normalize(db.Get(path)) };
			if (transaction(data).committed) db.Set(path, data.Value);
			return new DataSnapshot(Wire.Normalize(db.Get(path)));
		});
	}

	public sealed class DataSnapshot
	{
		readonly List<DataSnapshot> children;

		internal DataSnapshot(object value, List<DataSnapshot> ordered = null)
		{
			Value = value;
			children = ordered ?? Wire.Entries(value).Select(e => new DataSnapshot(e.Value)).ToList();
		}

		public object Value { get; }
		public IEnumerable<DataSnapshot> Children => children;
	}

	public sealed class MutableData
	{
		public object Value { get; set; }
	}

	public sealed class TransactionResult
	{
		internal bool committed;
		public static TransactionResult Success(MutableData resultData) => new TransactionResult { committed = true };
		public static TransactionResult Abort() => new TransactionResult();
	}
}
