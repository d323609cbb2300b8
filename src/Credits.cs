/*
 * Draws a credits model whose three named bones, Circle, TextB and TextReaction, each spin about
 * their local Y axis by an angle the caller sets through the matching property. Load must run
 * before Draw: it fetches the model, caches each bone's loaded transform and sizes the buffer for
 * absolute transforms. Each Draw, if Show(true) was the last call, places the root at the given
 * world matrix, rebuilds each bone as its rotation times its cached transform, and draws every
 * mesh with default lighting.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace StereoStudio
{
    public class Credits
    {
        Model credits;

        ModelBone circle;
        ModelBone TextB;
        ModelBone TextReaction;

        /// <summary>
        /// Loaded transforms captured in Load. Draw always rotates from these, so the angles are
        /// absolute and do not build up from one Draw to the next.
        /// </summary>
        Matrix circleTransform;
        Matrix TextBTransform;
        Matrix TextReactionTransform;

        Matrix[] boneTransforms;

        /// <summary>
        /// Angles in radians, passed straight to Matrix.CreateRotationY.
        /// </summary>
        float circlePositionValue, TextBPositionValue, TextReactionPositionValue;

        public float circlePosition
        {
            get { return circlePositionValue; }
            set { circlePositionValue = value; }
        }

        public float TextBPosition
        {
            get { return TextBPositionValue; }
            set { TextBPositionValue = value; }
        }

        public float TextReactionPosition
        {
            get { return TextReactionPositionValue; }
            set { TextReactionPositionValue = value; }
        }

        bool visible;
        public void Show(bool visible)
        {
            this.visible = visible;
        }

        public void Load(ContentManager content)
        {
            credits = content.Load<Model>("Credits");

            circle = credits.Bones["Circle"];
            TextB = credits.Bones["TextB"];
            TextReaction = credits.Bones["TextReaction"];

            circleTransform = circle.Transform;
            TextBTransform = TextB.Transform;
            TextReactionTransform = TextReaction.Transform;

            // One slot per bone, indexed by ModelBone.Index and reused on every Draw.
            boneTransforms = new Matrix[credits.Bones.Count];
        }

        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            if (visible)
            {
                credits.Root.Transform = world;

                Matrix circleRotation = Matrix.CreateRotationY(circlePositionValue);
                Matrix textBRotation = Matrix.CreateRotationY(TextBPositionValue);
                Matrix textReactionRotation = Matrix.CreateRotationY(TextReactionPositionValue);

                // In XNA's row-vector order the rotation applies first, in the bone's own space,
                // and the cached transform after it. An angle of 0 leaves the bone at its loaded
                // pose.
                circle.Transform = circleRotation * circleTransform;
                TextB.Transform = textBRotation * TextBTransform;
                TextReaction.Transform = textReactionRotation * TextReactionTransform;

                // Folds each bone's parent chain, including the world matrix on the root, into one
                // absolute matrix for the meshes attached to it.
                credits.CopyAbsoluteBoneTransformsTo(boneTransforms);

                foreach (ModelMesh mesh in credits.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = boneTransforms[mesh.ParentBone.Index];
                        effect.View = view;
                        effect.Projection = projection;
                        effect.EnableDefaultLighting();
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
