/*
 * Colors the two debris particle systems of a block-destruction effect by the block's value.
 * SetColor maps each power of two from 2 to 4096 to an inspector-set color pair and turns both
 * systems on. The _1 color goes to debris1 and the _2 color to debris2. Any other value turns both
 * systems off, so values outside that table produce no debris.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockDestroyParticleEffect : MonoBehaviour
{
    public ParticleSystem debris1;
    public ParticleSystem debris2;

    /// <summary>
    /// Colors come in one pair per block value, and every pair stays white until it is set in the
    /// inspector.
    /// </summary>
    public Color color2_1 = Color.white;
	public Color color2_2 = Color.white;
	public Color color4_1 = Color.white;
	public Color color4_2 = Color.white;
	public Color color8_1 = Color.white;
	public Color color8_2 = Color.white;
	public Color color16_1 = Color.white;
	public Color color16_2 = Color.white;
	public Color color32_1 = Color.white;
	public Color color32_2 = Color.white;
	public Color color64_1 = Color.white;
	public Color color64_2 = Color.white;
	public Color color128_1 = Color.white;
	public Color color128_2 = Color.white;
	public Color color256_1 = Color.white;
	public Color color256_2 = Color.white;
	public Color color512_1 = Color.white;
	public Color color512_2 = Color.white;
	public Color color1024_1 = Color.white;
	public Color color1024_2 = Color.white;
	public Color color2048_1 = Color.white;
	public Color color2048_2 = Color.white;
	public Color color4096_1 = Color.white;
	public Color color4096_2 = Color.white;

	public void SetColor (int value)
	{
		// Negative values are folded onto their positive counterpart, so -64 is treated like 64.
		value = Mathf.Abs (value);

		// Both systems are activated up front and switched off only in the final else, so an
		// object hidden by an earlier unmatched value comes back for a matching one.
		debris1.gameObject.SetActive (true);
		debris2.gameObject.SetActive (true);

		// The main module is a handle struct that writes through to its particle system, so
		// setting startColor on these locals changes the systems themselves.
		var debrisMainModule1 = debris1.main;
		var debrisMainModule2 = debris2.main;
		// For example, 16 selects color16_1 and color16_2; a MinMaxGradient built from one color
		// gives every new particle that constant start color.
		if (value == 2) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color2_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color2_2);
		} else if (value == 4) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color4_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color4_2);
		} else if (value == 8) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color8_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color8_2);
		} else if (value == 16) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color16_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color16_2);
		} else if (value == 32) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color32_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color32_2);
		} else if (value == 64) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color64_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color64_2);
		} else if (value == 128) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color128_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color128_2);
		} else if (value == 256) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color256_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color256_2);
		} else if (value == 512) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color512_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color512_2);
		} else if (value == 1024) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color1024_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color1024_2);
		} else if (value == 2048) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color2048_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color2048_2);
		} else if (value == 4096) {
			debrisMainModule1.startColor = new ParticleSystem.MinMaxGradient(color4096_1);
			debrisMainModule2.startColor = new ParticleSystem.MinMaxGradient(color4096_2);
		} else {
			debris1.gameObject.SetActive (false);
			debris2.gameObject.SetActive (false);
		}
	}
}
