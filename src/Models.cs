/*
 * Holds a fixed catalogue of 3D models loaded up front and shows one at a time, letting the player
 * step through them and spin the current one with the right thumbstick or the arrow keys. The
 * constructor fills two parallel lists whose entries at the same index must match: a model and the
 * name of a bone in it. Next and Previous move the index, limited to the first three entries in
 * trial mode, and call LoadModel to select the model, reset the viewing angle and size the bone
 * buffer. Draw and both Update overloads do nothing unless Show(true) was the last call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace StereoStudio
{
    public class Models
    {
        ContentManager content;

        /// <summary>
        /// Index of the selected model. At -1 nothing is selected yet, so the first Next picks
        /// index 0 and, outside trial mode, the first Previous wraps to the last entry.
        /// </summary>
        int cindex = -1;

        Model cmodel;
        List<Model> models;

        ModelBone cmodelbone;

        /// <summary>
        /// Loaded transform of the named bone, restored in Draw. The bones array holds absolute
        /// transforms for the current model.
        /// </summary>
        Matrix original;
        Matrix[] bones;

        List<string> modelnames;

        /// <summary>
        /// Accumulated viewing angles in radians: X tilts about the X axis and Y turns about the Y
        /// axis. Neither angle is clamped or wrapped.
        /// </summary>
        Vector2 rotation;
        bool visible;

        public Models(ContentManager content)
        {
            this.content = content;

            // Order matters: entry i here must match modelnames[i], because LoadModel uses that
            // name to look up a bone in models[i].
            models = new List<Model>();
            models.Add(content.Load<Model>("models/sphere"));
            models.Add(content.Load<Model>("models/glider"));
            models.Add(content.Load<Model>("models/douglas"));
            models.Add(content.Load<Model>("models/moon"));
            models.Add(content.Load<Model>("models/boat"));
            models.Add(content.Load<Model>("models/glock"));
            models.Add(content.Load<Model>("models/tank"));
            models.Add(content.Load<Model>("models/elephant"));
            models.Add(content.Load<Model>("models/car"));
            models.Add(content.Load<Model>("models/gun"));
            models.Add(content.Load<Model>("models/ferrari"));
            models.Add(content.Load<Model>("models/orca"));
            models.Add(content.Load<Model>("models/pavillon"));
            models.Add(content.Load<Model>("models/rubic"));
            models.Add(content.Load<Model>("models/tree"));
            models.Add(content.Load<Model>("models/bullets"));
            models.Add(content.Load<Model>("models/cockroach"));
            models.Add(content.Load<Model>("models/mustang"));
            models.Add(content.Load<Model>("models/moto"));
            models.Add(content.Load<Model>("models/house"));
            models.Add(content.Load<Model>("models/matches"));
            models.Add(content.Load<Model>("models/helmet"));
            models.Add(content.Load<Model>("models/building"));
            models.Add(content.Load<Model>("models/markv"));
            models.Add(content.Load<Model>("models/trex"));
            models.Add(content.Load<Model>("models/airwolf"));
            models.Add(content.Load<Model>("models/statue"));
            models.Add(content.Load<Model>("models/golfball"));
            models.Add(content.Load<Model>("models/mp5"));
            models.Add(content.Load<Model>("models/skull"));
            models.Add(content.Load<Model>("models/dna"));
            models.Add(content.Load<Model>("models/buggy"));
            models.Add(content.Load<Model>("models/chameleon"));
            models.Add(content.Load<Model>("models/dino"));
            models.Add(content.Load<Model>("models/pistol"));
            models.Add(content.Load<Model>("models/lunar"));

            // There are 36 names, one for each of the 36 models above, and each must name a bone
            // in the model at the same index.
            modelnames = new List<string>();

            modelnames.Add("sphere");
            modelnames.Add("glider");
            modelnames.Add("douglas");
            modelnames.Add("moon");
            modelnames.Add("boat");
            modelnames.Add("glock");
            modelnames.Add("tank");
            modelnames.Add("elephant");
            modelnames.Add("car");
            modelnames.Add("gun");
            modelnames.Add("ferrari");
            modelnames.Add("orca");
            modelnames.Add("pavillon");
            modelnames.Add("rubic");
            modelnames.Add("tree");
            modelnames.Add("bullets");
            modelnames.Add("cockroach");
            modelnames.Add("mustang");
            modelnames.Add("moto");
            modelnames.Add("house");
            modelnames.Add("matches");
            modelnames.Add("helmet");
            modelnames.Add("building");
            modelnames.Add("markv");
            modelnames.Add("trex");
            modelnames.Add("airwolf");
            modelnames.Add("statue");
            modelnames.Add("golfball");
            modelnames.Add("mp5");
            modelnames.Add("skull");
            modelnames.Add("dna");
            modelnames.Add("buggy");
            modelnames.Add("chameleon");
            modelnames.Add("dino");
            modelnames.Add("pistol");
            modelnames.Add("lunar");
        }
        public bool Next()
        {
            // Trial mode stops at index 2 instead of wrapping and returns false there. From -1,
            // three calls reach 0, 1 and 2, and the fourth returns false.
            if (Guide.IsTrialMode)
            {
                if (cindex < 2)
                {
                    cindex++;
                    LoadModel(cindex);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                // Full mode wraps: from the last index, 35, the next call returns to 0, so this
                // branch always returns true.
                if (cindex < modelnames.Count - 1)
                {
                    cindex++;
                    LoadModel(cindex);
                }
                else
                {
                    cindex = 0;
                    LoadModel(cindex);
                }
                return true;
            }
        }

        public bool Previous()
        {
            // In trial mode Previous never goes below 0. From the initial -1 it returns false
            // without selecting anything.
            if (Guide.IsTrialMode)
            {
                if (cindex > 0)
                {
                    cindex--;
                    LoadModel(cindex);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                if (cindex > 0)
                {
                    cindex--;
                    LoadModel(cindex);
                }
                else
                {
                    // Wraps from index 0, or from the unselected -1, to the last entry, 35.
                    cindex = modelnames.Count - 1;
                    LoadModel(cindex);
                }
                return true;
            }
        }

        void LoadModel(int index)
        {
            // Each newly selected model starts untilted and turned a quarter pi (45 degrees) about
            // Y.
            rotation = new Vector2(0.0f, MathHelper.PiOver4);

            cmodel = models[index];
            cmodelbone = cmodel.Bones[modelnames[index]];
            original = cmodelbone.Transform;

            // Reallocated for each model because the models have different bone counts.
            bones = new Matrix[cmodel.Bones.Count()];
        }

        public void Show(bool visible)
        {
            this.visible = visible;
        }

        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            if (visible)
            {
                // Draw needs a model selected through Next or Previous, since cmodel is null until
                // then.
                cmodel.Root.Transform = world;
                // A rotation by 0 is the identity, so this sets the named bone back to the
                // transform captured in LoadModel.
                cmodelbone.Transform = Matrix.CreateRotationY(0.0f) * original;
                cmodel.CopyAbsoluteBoneTransformsTo(bones);

                foreach (ModelMesh mesh in cmodel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // In row-vector order the absolute bone transform, which already includes
                        // world, applies first, then the X tilt and then the Y turn. The spin is
                        // therefore about the world origin.
                        effect.World = bones[mesh.ParentBone.Index] * Matrix.CreateRotationX(rotation.X) * Matrix.CreateRotationY(rotation.Y);
                        effect.View = view;
                        effect.Projection = projection;
                        effect.EnableDefaultLighting();
                    }
                    mesh.Draw();
                }
            }
        }

        public void Update(GamePadState cgstate)
        {
            if (visible)
            {
                // Stick axes range from -1 to 1, giving at most 0.025 radians per call. Stick Y
                // drives the tilt and stick X drives the turn.
                rotation.X += cgstate.ThumbSticks.Right.Y * 0.025f;
                rotation.Y += cgstate.ThumbSticks.Right.X * 0.025f;
            }
        }

        public void Update(KeyboardState ckstate)
        {
            if (visible)
            {
                // About 0.0175 radians (roughly one degree) per call while a key is held. Up
                // lowers X, which tilts the opposite way to pushing the right stick up.
                if (ckstate.IsKeyDown(Keys.Left))
                    rotation.Y -= 0.0175f;
                if (ckstate.IsKeyDown(Keys.Right))
                    rotation.Y += 0.0175f;
                if (ckstate.IsKeyDown(Keys.Up))
                    rotation.X -= 0.0175f;
                if (ckstate.IsKeyDown(Keys.Down))
                    rotation.X += 0.0175f;
            }
        }
    }
}
