/*
 * Spawns a particle prefab loaded by name, offset from given coordinates, and keeps handles to its
 * emitter and animator so smoke parameters can be applied. SetFlip mirrors the horizontal offset.
 */
using UnityEngine;

[System.Serializable]
public class GJParticleEffect {

    public GameObject go;
    public GJParticleEffectDescription fxd;

    private Vector3 cur_coords;
    private ParticleEmitter fx_pe;
    private ParticleAnimator fx_pa;
    private bool flip = false;

    public GJParticleEffect(GJParticleEffectDescription fx, Vector3 coords) {
        this.fxd = fx;
        this.cur_coords = coords;
        // Y offset is subtracted while x is added: coords (10,5,0) with offsets x=2, y=3 gives
        // (12,2,0).
        this.go = Object.Instantiate(GJCommons.LoadResource(GJParticleEffectDescription.RESOURCE_PATH + fx.name), new Vector3(coords.x + fx.x, coords.y - fx.y, coords.z), Quaternion.Euler(Vector3.zero)) as GameObject;
        this.fx_pe = this.go.GetComponent("ParticleEmitter") as ParticleEmitter;
        this.fx_pa = this.go.GetComponent("ParticleAnimator") as ParticleAnimator;

        UpdateParamsFromDescription(fx);
    }

    public void SetFlip(bool f, int dx) {
        // Same-state calls return early, so dx is applied only when the flip changes.
        if (flip == f) return;
        // Flipped subtracts the offset: cur_coords.x 10, fxd.x 2, dx 1 gives 9.
        this.go.transform.position = new Vector3((f ? cur_coords.x - fxd.x : cur_coords.x + fxd.x) + dx, this.go.transform.position.y, this.go.transform.position.z);
        flip = f;
    }

    public void UpdateParamsFromDescription(GJParticleEffectDescription desc) {
        // Only "PE_Smoke" gets size, energy, velocity and grow set; other names keep prefab
        // defaults.
        switch(fxd.name) {
            case "PE_Smoke":

            this.fx_pe.minSize = fxd.p1_min;
            this.fx_pe.maxSize = fxd.p1_max;
            this.fx_pe.minEnergy = fxd.p2_min;
            this.fx_pe.maxEnergy = fxd.p2_max;
            this.fx_pe.localVelocity = fxd.v1;
            this.fx_pa.sizeGrow = fxd.f1;

            break;
        }
    }

    public void Destroy() {
        GameObject.Destroy(this.go);
    }
}
