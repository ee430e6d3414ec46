// Stand-in for UnityScript's runtime (UnityScript.Lang, UnityScript.Scripting): the members the game's scripts call; Eval hands the code to Roslyn's C# scripting.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;

namespace UnityScript.Lang {
	public class Array : IEnumerable {
		List<object> items;
		public Array(params object[] items) { this.items = new List<object>(items); }
		public int length { get { return items.Count; } }
		public object this[int index] { get { return items[index]; } }
		public void Add(object item) { items.Add(item); }
		public int Push(object item) {
			items.Add(item);
			return items.Count;
		}
		public void RemoveAt(int index) { items.RemoveAt(index); }
		public void Clear() { items.Clear(); }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}
	public static class UnityBuiltins {
		public static int parseInt(string value) { return int.Parse(value); }
	}
}

namespace UnityScript.Scripting {
	public interface IEvaluationDomainProvider {
		EvaluationDomain GetEvaluationDomain();
		string[] GetImports();
		Assembly[] GetAssemblyReferences();
	}
	public class EvaluationDomain { }
	public class EvaluationContext {
		public IEvaluationDomainProvider provider;
		public EvaluationContext(IEvaluationDomainProvider provider) { this.provider = provider; }
	}
	public static class Evaluator {
		/// <summary>
		/// Runs the code as C# through Roslyn and ignores the evaluation domain, whereas
		/// UnityScript's Evaluator compiles UnityScript.
		/// </summary>
		public static object Eval(EvaluationContext context, string code) {
			ScriptOptions options = ScriptOptions.Default.WithImports(context.provider.GetImports())
				.WithReferences(context.provider.GetAssemblyReferences().Where(a => !a.IsDynamic && a.Location != ""));
			return CSharpScript.EvaluateAsync(code, options).GetAwaiter().GetResult();
		}
	}
}
