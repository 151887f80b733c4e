// Plays Unity's part for the game's scripts: builds the scene's root objects, runs the engine stand-in's
// player loop, and turns the lines typed on standard input into what a player does.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using SaveTheDragon;
using Object = UnityEngine.Object;

PlayerLoop.NewScene ();
new GameObject ("SoundManager").AddComponent<SoundManager> ();
new GameObject ("GameManager").AddComponent<GameManager> ();
PlayerLoop.Run (Time.deltaTime);
Mostrar ();

for (string linha; (linha = Console.ReadLine ()) != null; ) {
	string[] p = linha.Split (' ', StringSplitOptions.RemoveEmptyEntries);
	float[] n = p.Skip (1).Select (x => float.Parse (x, CultureInfo.InvariantCulture)).ToArray ();
	switch (p.FirstOrDefault ()) {
	case null:
		continue;
	case "go":
		Object.FindObjectOfType<DragonScript> ().Move ();
		break;
	case "drag":
		Rato (n [0], n [1], n [2], n [3]);
		break;
	case "click":
		Rato (n [0], n [1], n [0], n [1]);
		break;
	case "pause":
		GameManager.instance.pausado = !GameManager.instance.pausado;
		break;
	case "wait":
		PlayerLoop.Run (n [0]);
		break;
	default:
		Console.WriteLine ("unknown command: " + p [0] + " (go, drag X1 Y1 X2 Y2, click X Y, pause, wait S)");
		break;
	}
	Mostrar ();
}

// Presses the mouse on the tile under (x1, y1), the one in front, moves it to (x2, y2) and lets go.
static void Rato (float x1, float y1, float x2, float y2)
{
	Input.mousePosition = new Vector3 (x1, y1, 0);
	Vector3 ponto = Camera.main.ScreenToWorldPoint (Input.mousePosition);
	GameObject tile = Object.FindObjectsOfType<DragDrop> ().Select (d => d.gameObject)
		.Where (t => Math.Abs (t.transform.position.x - ponto.x) <= 0.5f && Math.Abs (t.transform.position.y - ponto.y) <= 0.5f)
		.OrderBy (t => t.transform.position.z).FirstOrDefault ();
	if (tile == null) {
		Console.WriteLine ("no tile there");
		return;
	}
	tile.SendMessage ("OnMouseDown");
	Input.mousePosition = new Vector3 (x2, y2, 0);
	tile.SendMessage ("OnMouseDrag");
	tile.SendMessage ("OnMouseUp");
}

// What the screen would show: each cell's tag as GameManager reports it, the hero's cell in brackets.
static void Mostrar ()
{
	GameManager jogo = GameManager.instance;
	Vector2 heroi = jogo.getNearestIndex (Object.FindObjectOfType<DragonScript> ().getDragonPosition ());
	Console.WriteLine ($"level {jogo.nivel}{(jogo.isVitoria () ? " (all won)" : "")}  points {jogo.pontos}  energy {jogo.energyBar.valueCurrent}/{jogo.energyBar.valueMax}{(jogo.pausado ? "  paused" : "")}");
	for (int l = 0; l < jogo.getLinhas (); l++) {
		string fila = "";
		for (int c = 0; c < jogo.getColunas (); c++) {
			string tag = !jogo.isPosicaoValida (l, c) ? "#" : jogo.getBoardTagAtPosition (l, c) == "none" ? "." : jogo.getBoardTagAtPosition (l, c).Substring (4);
			fila += (heroi.x == c && heroi.y == l ? "[" + tag + "]" : tag).PadRight (14);
		}
		Console.WriteLine (fila);
	}
	foreach (GameObject f in jogo.ferramentas.Where (f => f.activeSelf))
		Console.WriteLine ($"tool {f.tag.Substring (4)} at {f.transform.position.x} {f.transform.position.y}");
}
