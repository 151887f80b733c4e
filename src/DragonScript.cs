/*
 * Moves the player's dragon across a tile board held by GameManager, one cell per step. Move
 * starts the run and an energy countdown. From then on, each time the dragon stands still on a
 * cell, Update reads that tile's tag and applies its effect (turn, speed change, teleport, exit,
 * loss and so on). It then checks the neighbouring cell in the current heading and either starts a
 * step, waits for a tile to appear there, or triggers a loss. Turning and travel are animated
 * frame by frame, and the tile just left is destroyed on arrival; positions are kept as (column,
 * row) while most board lookups take row first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SaveTheDragon
{
	public class DragonScript : MonoBehaviour
	{
		/// <summary>
		/// IDLE lasts until Move is called. MOVING and WAITING are the only states Update acts on,
		/// so COMPLETE and LOSE end all tile handling.
		/// </summary>
		public enum Estado {IDLE, MOVING, COMPLETE, LOSE, WAITING};

		/// <summary>
		/// Current heading as "left", "right", "up" or "down"; the step switch in Update only
		/// recognises these four.
		/// </summary>
		private string sentido;
		private Estado estado;

		/// <summary>
		/// Board cell the dragon occupies, with x as column and y as row; SetDragonPosition and the
		/// teleport cases swap indices into this order.
		/// </summary>
		private Vector2 posicao;
		/// <summary>
		/// Cell left on the last step; its tile is destroyed once the dragon reaches the next cell.
		/// </summary>
		private Vector2 posicaoADestruir;

		/// <summary>
		/// Travel speed in world units per second for MoveTowards; snail and hare tiles change it
		/// within bounds.
		/// </summary>
		public float velocidade = 0.6f;
		/// <summary>
		/// When true, a step is taken only if the next cell has a tile; otherwise the dragon waits.
		/// </summary>
		private bool soMoveSeHouverTileSeguinte = true;
		private Vector3 destino;
		/// <summary>
		/// canMove gates tile handling. moving is true while travelling between cells, so a tile is
		/// handled only after the dragon has arrived.
		/// </summary>
		public bool canMove;
		public bool moving;

		private bool rotating;
		private float rotationProgress;

		private Quaternion rotacao;
		private Quaternion rotationLeft;
		private Quaternion rotationRight;
		private Quaternion rotationUp;
		private Quaternion rotationDown;

		/// <summary>
		/// Seconds between energy decrements, read from GameManager when Move is called.
		/// </summary>
		private float timeSpeed;

		private Animator animator;

		void Start ()
		{
			animator = GetComponent<Animator> ();
			posicao = GameManager.instance.getPosicaoStart ();
			estado = Estado.IDLE;

			rotationLeft = Quaternion.Euler (0, -90, 90);
			rotationRight = Quaternion.Euler (0, 90, -90);
			rotationUp = Quaternion.Euler (-90, 0, 0);
			rotationDown = Quaternion.Euler (90, 180, 0);

			canMove = false;
			moving = false;
			rotating = false;

			// With t of 1 each Lerp yields the target rotation, so the dragon snaps to the level's
			// starting heading; none of this runs when the level is already won.
			if (GameManager.instance.isVitoria() == false) {
				sentido = GameManager.instance.getSentido ();

				switch (sentido) {
				case "right":
					transform.rotation = Quaternion.Lerp (transform.rotation, rotationRight, 1f);
					break;
				case "down":
					transform.rotation = Quaternion.Lerp (transform.rotation, rotationDown, 1f);
					break;
				case "left":
					transform.rotation = Quaternion.Lerp (transform.rotation, rotationLeft, 1f);
					break;
				case "up":
					transform.rotation = Quaternion.Lerp (transform.rotation, rotationUp, 1f);
					break;
				}

				SoundManager.instance.playSfxGetReady ();
			}
		}

		/// <summary>
		/// The next Update that finds the dragon stationary handles the start tile. Each call
		/// starts another timer coroutine, and each one decrements energy on its own.
		/// </summary>
		public void Move() {

			timeSpeed = GameManager.instance.getTimeSpeed ();
			estado = Estado.MOVING;
			canMove = true;

			SoundManager.instance.playSfxOnMyWay ();
			StartCoroutine ("DecrementaTimer");

		}

		/// <summary>
		/// Removes one energy unit every timeSpeed seconds until the bar reaches zero; e.g. 0.5 s
		/// per unit and 100 units run for about 50 seconds.
		/// </summary>
		private IEnumerator DecrementaTimer() {
			while (GameManager.instance.energyBar.valueCurrent > 0) {
				yield return new WaitForSeconds (timeSpeed);
				GameManager.instance.energyBar.valueCurrent--;
			}
		}

		public Vector3 getDragonPosition() {
			return gameObject.transform.position;
		}

		/// <summary>
		/// Takes row i and column j and stores them as x = column, y = row.
		/// </summary>
		public void SetDragonPosition(int i, int j)
		{
			posicao.x = j;
			posicao.y = i;
		}

		/// <summary>
		/// Clearing moving halts any step in progress. With b true, the next Update handles the
		/// tile at posicao, which already names the step's target cell.
		/// </summary>
		public void setCanMoveHolderRotation (bool b) {
			moving = false;
			canMove = b;
		}

		/// <summary>
		/// Invoked 3.5 s after the exit is reached, so the completion animation and sound can play
		/// first.
		/// </summary>
		void NextLevel() {
			GameManager.instance.win ();
		}

		void lose() {
			GameManager.instance.lose ();
		}

		void Update ()
		{

			if (GameManager.instance.isPausado () == false) {
				// i and j are the column and row deltas of the next step; they stay zero unless
				// the heading check below allows a move.
				int i = 0;
				int j = 0;
				int x = 0;
				int y = 0;

				if (estado == Estado.MOVING || estado == Estado.WAITING) {

					string sentidoTile = "none";

					// This holds only when the dragon stands on a cell: right after Move, after
					// arriving from a step, or on every frame while WAITING.
					if ((canMove == true) && (moving == false)) {

						sentidoTile = GameManager.instance.getBoardTagAtPosition ((int) posicao.y, (int) posicao.x);

						if (sentidoTile != "none") {
						
							// The occupied tile is locked so the player can no longer change it.
							GameManager.instance.setFixoAtPosition (posicao);
							GameManager.instance.setNotClicavelAtPosition (posicao);

							rotationProgress = 0.0f;
							rotating = true;

							// Tile effects apply only on arrival. In WAITING this branch runs
							// every frame, so skipping it keeps effects from repeating while the
							// dragon waits.
							if (estado != Estado.WAITING) {
								switch (sentidoTile) {
								case "tileLeft":
									sentido = "left";
									rotacao = rotationLeft;
									GameManager.instance.incrementarPontos(10);
									break;
								case "tileRight":
									sentido = "right";
									rotacao = rotationRight;
									GameManager.instance.incrementarPontos(10);
									break;
								case "tileUp":
									sentido = "up";
									rotacao = rotationUp;
									GameManager.instance.incrementarPontos(10);
									break;
								// Spawn tiles turn like plain arrows and also pass a direction
								// index to activarDeployTiles (0 right, 1 down, 2 left, 3 up),
								// followed by column then row.
								case "tileSpawnUp":
									sentido = "up";
									rotacao = rotationUp;
									GameManager.instance.incrementarPontos (10);
									GameManager.instance.activarDeployTiles (3, (int) posicao.x, (int) posicao.y);
									SoundManager.instance.playSfxSpawn ();
									break;
								case "tileSpawnDown":
									sentido = "down";
									rotacao = rotationDown;
									GameManager.instance.incrementarPontos (10);
									GameManager.instance.activarDeployTiles (1, (int) posicao.x, (int) posicao.y);
									SoundManager.instance.playSfxSpawn ();
									break;
								case "tileSpawnLeft":
									sentido = "left";
									rotacao = rotationLeft;
									GameManager.instance.incrementarPontos (10);
									GameManager.instance.activarDeployTiles (2, (int) posicao.x, (int) posicao.y);
									SoundManager.instance.playSfxSpawn ();
									break;
								case "tileSpawnRight":
									sentido = "right";
									rotacao = rotationRight;
									GameManager.instance.incrementarPontos (10);
									GameManager.instance.activarDeployTiles (0, (int) posicao.x, (int) posicao.y);
									SoundManager.instance.playSfxSpawn ();
									break;
								case "tileDown":
									sentido = "down";
									rotacao = rotationDown;
									GameManager.instance.incrementarPontos (10);
									break;
								case "tileCaracol":
									// Speed drops by 0.2 only while above 0.4, and hare tiles add
									// 0.3 only while below 1.7, which keeps speed roughly within
									// those bounds.
									if (velocidade > 0.4f) {
										velocidade -= 0.2f;
									}
									SoundManager.instance.playSfxBonus ();
									break;
								case "tileLebre":
									if (velocidade < 1.7f) {
										velocidade += 0.3f;
									}
									SoundManager.instance.playSfxBonus ();
									break;
								case "tileBomb":
									GameManager.instance.bombTiles ();
									SoundManager.instance.playSfxBomb ();
									break;
								case "tileGrow":
									GameManager.instance.shrinkGrowDragon (1);
									SoundManager.instance.playSfxGrowDragon ();
									break;
								case "tileShrink":
									GameManager.instance.shrinkGrowDragon (-1);
									SoundManager.instance.playSfxShrinkDragon ();
									break;
								case "tileRotate":
									GameManager.instance.cameraSinCos ();
									SoundManager.instance.playSfxCameraSinCos ();
									break;
								case "tileRodarTiles":
								case "tileRodarClick":
									GameManager.instance.rodarTiles ((int) posicao.y, (int) posicao.x);
									SoundManager.instance.playSfxRotateTile ();
									break;
								case "tileSpawn":
								case "tileSpawnClick":
									GameManager.instance.criarTiles ();
									SoundManager.instance.playSfxSpawn ();
									break;
								case "tileMoreTime":
									GameManager.instance.aumentarTempo (50);
									break;
								case "tileLessTime":
									GameManager.instance.diminuirTempo (50);
									break;
								case "tileSkull":
									// Skull and lock tiles only set LOSE. The loss handling below
									// still runs in this frame, because the heading checks never
									// reset the state.
									estado = Estado.LOSE;
									break;
								case "tileFootprint":
									SoundManager.instance.playSfxTorre ();
									GameManager.instance.decrementarFootprints ();
									break;
								case "tileKey":
									GameManager.instance.abrirLock ();
									SoundManager.instance.playSfxChave ();
									break;
								case "tileLock":
									estado = Estado.LOSE;
									break;
								case "tileTeleport1":
									// findTeleport returns (row, column), hence the swap. The
									// dragon jumps instantly to the paired teleport's cell, keeps
									// its z, and continues in the current heading from there.
									Vector2 destino1 = GameManager.instance.findTeleport (2);
									posicao.x = destino1.y;
									posicao.y = destino1.x;
									destino = GameManager.instance.getBoardCoordenadasAtPosition ((int)posicao.y, (int)posicao.x);
									destino.z = gameObject.transform.position.z;
									gameObject.transform.position = destino;
									SoundManager.instance.playSfxTeleport ();
									break;
								case "tileTeleport2":
									Vector2 destino2 = GameManager.instance.findTeleport (1);
									posicao.x = destino2.y;
									posicao.y = destino2.x;
									destino = GameManager.instance.getBoardCoordenadasAtPosition ((int)posicao.y, (int)posicao.x);
									destino.z = gameObject.transform.position.z;
									gameObject.transform.position = destino;
									SoundManager.instance.playSfxTeleport ();
									break;
								case "tileLockAberto":
									break;
								case "tileExit":
									// The exit counts only once getTotalFootprints is zero, which
									// footprint tiles count down; before that the dragon passes
									// over it like a plain tile.
									if (GameManager.instance.getTotalFootprints () == 0) {
										estado = Estado.COMPLETE;
										moving = false;
										rotating = false;

										animator.SetInteger ("tipo", 1);
										SoundManager.instance.playSfxLevelCompleted ();

										ParticleSystem particles = GetComponentInChildren<ParticleSystem> ();
										particles.enableEmission = false;

										particles.startLifetime = 2f;
										if (particles != null && !particles.isPlaying) {
											particles.Play ();
										}

										GameManager.instance.UIShowToolsMenu (false);

										Invoke ("NextLevel", 3.5f);
									}
									break;
								}
							}

							if (estado != Estado.COMPLETE) {
								x = (int)posicao.x;
								y = (int)posicao.y;

								// Sets the step delta when the neighbouring cell is inside the
								// board and valid; otherwise the move is a loss. For example,
								// heading left at column 0 fails the x > 0 test.
								switch (sentido) {
								case "left":
									if ((x > 0) && (GameManager.instance.isPosicaoValida (y, x - 1))) {
										i = -1;
									} else {
										estado = Estado.LOSE;
									}
									break;
								case "right":
									if ((x < GameManager.instance.getColunas () - 1) && (GameManager.instance.isPosicaoValida (y, x + 1))) {
										i = 1;
									} else {
										estado = Estado.LOSE;
									}
									break;
								case "up":
									if ((y > 0) && (GameManager.instance.isPosicaoValida (y - 1, x))) {
										j = -1;
									} else {
										estado = Estado.LOSE;
									}
									break;
								case "down":
									if ((y < GameManager.instance.getLinhas () - 1) && (GameManager.instance.isPosicaoValida (y + 1, x))) {
										j = 1;
									} else {
										estado = Estado.LOSE;
									}
									break;
								}

								// Energy is checked only while the dragon is on a cell, so a step
								// already under way finishes first.
								if (GameManager.instance.energyBar.valueCurrent <= 0) {
									estado = Estado.LOSE;
								}

								// LOSE stops further tile handling because Update acts only in
								// MOVING or WAITING; lose is invoked 3.5 s later so the animation
								// can play.
								if (estado == Estado.LOSE) {
									SoundManager.instance.playSfxLose ();
									animator.SetInteger ("tipo", 2);
									GameManager.instance.UIShowToolsMenu (false);
									Invoke ("lose", 3.5f);
									GameManager.instance.explode ();
								} else {
									if (soMoveSeHouverTileSeguinte == true) {
										if (GameManager.instance.getBoardTagAtPosition (y + j, x + i) != "none") {
											// Leaving WAITING restores the moving animation and
											// removes the blue arrow placed when waiting began.
											if (estado != Estado.MOVING) {
												estado = Estado.MOVING;
												animator.SetInteger ("tipo", 0);
												SoundManager.instance.playSfxGo ();
												GameManager.instance.retirarSetaAzul (sentido);
											}
											moving = true;
											x += i;
											y += j;
											// The target cell is locked before travel starts, so
											// the player cannot alter it mid-step; this Vector2 is
											// (column, row), like posicao.
											GameManager.instance.setFixoAtPosition (new Vector2 (x, y));
											GameManager.instance.setNotClicavelAtPosition (new Vector2 (x, y));
											destino = GameManager.instance.getBoardCoordenadasAtPosition (y, x);
											destino.z = gameObject.transform.position.z;
											// posicao moves to the target at once, so it already
											// names the next cell while the dragon is travelling.
											posicaoADestruir = posicao;
											posicao.x = x;
											posicao.y = y;
										} else {

											// State, animation, sound and arrow change only on
											// entering WAITING; later frames keep re-checking the
											// next cell until a tile appears there.
											if (estado != Estado.WAITING) {
												estado = Estado.WAITING;
												animator.SetInteger ("tipo", 3);
												SoundManager.instance.playSfxStandingBy ();
												GameManager.instance.colocarSetaAzul (sentido);
											}
										}
									} else {
										// Steps into the next cell whether or not it has a tile,
										// and does not lock it.
										moving = true;
										x += i;
										y += j;
										destino = GameManager.instance.getBoardCoordenadasAtPosition (y, x);
										destino.z = gameObject.transform.position.z;
										posicaoADestruir = posicao;
										posicao.x = x;
										posicao.y = y;
									}
								}
							}
						}
					}
				}

				if (rotating) {
					// Each frame eases the heading toward rotacao by a 2.5 × deltaTime share of
					// the remaining angle; at 60 fps that is about 4 percent per frame.
					transform.rotation = Quaternion.Lerp (transform.rotation, rotacao, 2.5f * Time.deltaTime);
					rotationProgress = 2.5f * Time.deltaTime;
					if (rotationProgress >= 1) {
						rotating = false;
					}
				}

				if (moving) {
					// MoveTowards does not overshoot and lands exactly on destino on the final
					// frame, which makes the equality test reliable; at speed 0.6, a one-unit gap
					// takes about 1.7 s.
					gameObject.transform.position = Vector3.MoveTowards (gameObject.transform.position, destino, velocidade * Time.deltaTime);
					if (gameObject.transform.position == destino) {
						moving = false;
						// The tile just left is destroyed on arrival, except after the exit has
						// been reached; on the next frame the new cell's tile is handled.
						if (estado != Estado.COMPLETE) {
							GameManager.instance.destruirTileAtPositionXY ((int)posicaoADestruir.y, (int)posicaoADestruir.x);
						}
					}
				}
			}
		}
	}
}
