/*
 * Animates one grid tile in three ways: it shrinks and spins the tile away before destroying it,
 * turns it by quarter turns while keeping its direction tag in step with its angle, and slides it
 * from a given point back to where it stood. Each action is a coroutine started by name, which is
 * what lets modifyTile stop a turn still in progress. Dragging, through the DragDrop component
 * fetched in Awake, is switched off before a destroy or a slide and back on only when a slide
 * ends. The random turn marks its grid cell as fixed in GameManager while it runs, and a finished
 * slide adds one to GameManager's placed count.
 */
using System.Collections;
using UnityEngine;

namespace SaveTheDragon
{
    public class TileScript : MonoBehaviour
    {
        /// <summary>
        /// Scale units per second for the shrink, so a tile at scale 1 vanishes in about 1 / 2.1 ≈
        /// 0.48 s.
        /// </summary>
        private float speed = 2.1f;

        private Quaternion rotacao90 = Quaternion.Euler(0, 0, 90f);
        private Quaternion rotacao180 = Quaternion.Euler(0, 0, 180f);
        private Quaternion rotacao270 = Quaternion.Euler(0, 0, 270f);

        /// <summary>
        /// Target rotation, degrees turned so far and degrees to reach for the current modify turn;
        /// modifyTile and ModifyTile share these fields, which is how a new click can tell whether
        /// a turn is still running.
        /// </summary>
        private Quaternion anguloModify;
        private float anguloRodado;
        private float anguloRodadoFinal;
        /// <summary>
        /// Fetched once in Awake and may be null, so every use checks it first.
        /// </summary>
        private DragDrop dragDropScript;
        /// <summary>
        /// Where the tile stood when a slide started; the slide's target.
        /// </summary>
        private Vector3 posicaoInicial;

        public void Awake()
        {
            dragDropScript = gameObject.GetComponent<DragDrop>();
        }

        public void StartDestroy()
        {
            // Dragging is switched off first so the player cannot pick up a tile that is shrinking
            // away.
            if (dragDropScript != null)
                dragDropScript.DisableDragging();

            gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y,
                5f);
            StartCoroutine("DestroyTile");
        }

        private IEnumerator DestroyTile()
        {
            // Vector3.MoveTowards lands exactly on its target, so the scale reaches zero and the
            // loop ends. The spin toward 180° runs at 180°/s on its own timing, so it may end
            // before or after the shrink.
            while (gameObject.transform.localScale != Vector3.zero)
            {
                gameObject.transform.rotation = Quaternion.RotateTowards(gameObject.transform.rotation, rotacao180,
                    Time.deltaTime * 180f);
                gameObject.transform.localScale =
                    Vector3.MoveTowards(gameObject.transform.localScale, Vector3.zero, Time.deltaTime * speed);
                yield return null;
            }
            Destroy(gameObject);
        }

        public void rodarTile()
        {
            StartCoroutine("rodarTileCoroutine");
        }

        private IEnumerator rodarTileCoroutine()
        {
            // Verificar se estava fixo
            Vector2 indice = GameManager.instance.getNearestIndex(gameObject.transform.position);
            // The old state is read before the cell is marked, so it can be restored at the end.
            bool fixo = GameManager.instance.isFixoAtPosition(indice);
            GameManager.instance.setFixoAtPosition(indice);

            float anguloInicial = gameObject.transform.eulerAngles.z;
            // The integer overload excludes the upper bound, so this is 1, 2 or 3: a quarter, half
            // or three-quarter turn.
            int numero123 = Random.Range(1, 4);
            float anguloARodar = numero123 * 90f;
            // Example: from 90° with numero123 = 2 the target is 270°; from 270° with 1 the modulo
            // gives 0°.
            float anguloFinal = (anguloInicial + anguloARodar) % 360f;

            while (gameObject.transform.eulerAngles.z < anguloFinal)
            {
                gameObject.transform.Rotate(0, 0, 180f * Time.deltaTime);
                yield return null;
            }
            // Snapping removes the overshoot of the last frame's step; a tile at 85° stepping 6°
            // lands at 91° and is set to 90°.
            gameObject.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.RoundToInt(anguloFinal));

            // Each counterclockwise quarter turn moves the tag one step along Right, Up, Left,
            // Down and back to Right, and numero123 is the number of steps; tileRight with 2
            // becomes tileLeft. Any other tag is left unchanged.
            switch (gameObject.tag)
            {
                case "tileRight":
                    switch (numero123)
                    {
                        case 1:
                            gameObject.tag = "tileUp";
                            break;
                        case 2:
                            gameObject.tag = "tileLeft";
                            break;
                        case 3:
                            gameObject.tag = "tileDown";
                            break;
                        default:
                            break;
                    }
                    break;

                case "tileUp":
                    switch (numero123)
                    {
                        case 1:
                            gameObject.tag = "tileLeft";
                            break;
                        case 2:
                            gameObject.tag = "tileDown";
                            break;
                        case 3:
                            gameObject.tag = "tileRight";
                            break;
                        default:
                            break;
                    }
                    break;

                case "tileLeft":
                    switch (numero123)
                    {
                        case 1:
                            gameObject.tag = "tileDown";
                            break;
                        case 2:
                            gameObject.tag = "tileRight";
                            break;
                        case 3:
                            gameObject.tag = "tileUp";
                            break;
                    }
                    break;

                case "tileDown":
                    switch (numero123)
                    {
                        case 1:
                            gameObject.tag = "tileRight";
                            break;
                        case 2:
                            gameObject.tag = "tileUp";
                            break;
                        case 3:
                            gameObject.tag = "tileLeft";
                            break;
                    }
                    break;
            }
            // Reverter
            if (!fixo)
                GameManager.instance.setLivreAtPosition(indice);
        }

        public void modifyTile()
        {
            // A click while the tile still turns ends that quarter at once, so the next quarter
            // starts from the angle its tag already shows.
            if (anguloRodado < anguloRodadoFinal)
            {
                StopCoroutine("ModifyTile");
                gameObject.transform.rotation = anguloModify;
            }

            anguloRodado = gameObject.transform.rotation.z;

            switch (Random.Range(0, 1))
            {
                case 0:
                    // Multiplying by the 90° z rotation sets the target one quarter turn
                    // counterclockwise from the current rotation. The tag advances one step in the
                    // same cycle that rodarTileCoroutine uses for numero123 = 1.
                    anguloModify = gameObject.transform.rotation * rotacao90;
                    anguloRodadoFinal = anguloRodado + 90f;
                    switch (gameObject.tag)
                    {
                        case "tileUp":
                            gameObject.tag = "tileLeft";
                            break;

                        case "tileLeft":
                            gameObject.tag = "tileDown";
                            break;

                        case "tileDown":
                            gameObject.tag = "tileRight";
                            break;

                        case "tileRight":
                            gameObject.tag = "tileUp";
                            break;
                    }
                    break;

                case 1:
                    anguloModify = rotacao180;
                    break;

                case 2:
                    anguloModify = rotacao270;
                    break;
            }
            StartCoroutine("ModifyTile");
        }

        /// <summary>
        /// Each frame it turns up to 90° per second toward anguloModify and adds the same amount to
        /// anguloRodado, so the loop ends after about one second, once the counter is 90 above
        /// where it started.
        /// </summary>
        private IEnumerator ModifyTile()
        {
            while (anguloRodado < anguloRodadoFinal)
            {
                gameObject.transform.rotation =
                    Quaternion.RotateTowards(gameObject.transform.rotation, anguloModify, Time.deltaTime * 90f);
                anguloRodado += Time.deltaTime * 90f;
                yield return null;
            }

            // One last step of at most 1° closes the small gap that frame timing leaves;
            // RotateTowards never passes its target.
            gameObject.transform.rotation = Quaternion.RotateTowards(gameObject.transform.rotation, anguloModify, 1f);
        }

        /// <summary>
        /// The tile jumps to fromVector's x and y, keeps its own z, and then slides back to where
        /// it was.
        /// </summary>
        public void deslocarParaPosicaoInicial(Vector2 fromVector)
        {
            if (dragDropScript != null)
                dragDropScript.DisableDragging();

            posicaoInicial = gameObject.transform.position;

            gameObject.transform.position = new Vector3(fromVector.x, fromVector.y, posicaoInicial.z);

            StartCoroutine("DeslocarInicio");
        }

        private IEnumerator DeslocarInicio()
        {
            // At 4 units per second, a tile 2 units away arrives in 0.5 s; MoveTowards lands
            // exactly, so the equality test ends the loop.
            while (gameObject.transform.position != posicaoInicial)
            {
                gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, posicaoInicial,
                    4f * Time.deltaTime);
                yield return null;
            }
            // Mais um a ser colocado
            GameManager.instance.totalColocados += 1;

            if (dragDropScript != null)
                dragDropScript.EnableDragging();
        }
    }
}
