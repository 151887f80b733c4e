using UnityEngine;

namespace SaveTheDragon
{
	/// <summary>
	/// Lets the player drag a tile onto the board, or click it to turn it a quarter. TileScript switches
	/// dragging off while the tile slides or shrinks.
	/// </summary>
	public class DragDrop : MonoBehaviour
	{
		private bool dragging = true;
		private Vector3 posicaoInicial;

		public void DisableDragging ()
		{
			dragging = false;
		}

		public void EnableDragging ()
		{
			dragging = true;
		}

		void OnMouseDown ()
		{
			posicaoInicial = transform.position;
		}

		// A fixed cell's tile stays where it is.
		void OnMouseDrag ()
		{
			if (dragging && !GameManager.instance.isFixoAtPosition (GameManager.instance.getNearestIndex (posicaoInicial))) {
				Vector3 rato = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				rato.z = transform.position.z;
				transform.position = rato;
			}
		}

		// A tile released where it was pressed was clicked; one that moved is dropped on the board, or
		// goes back where it was.
		void OnMouseUp ()
		{
			if (transform.position == posicaoInicial) {
				if (GameManager.instance.isClicavelAtPosition (GameManager.instance.getNearestIndex (posicaoInicial)))
					GetComponent<TileScript> ().modifyTile ();
			} else if (!GameManager.instance.colocarTile (gameObject, posicaoInicial)) {
				transform.position = posicaoInicial;
			}
		}
	}
}
