using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace StereoStudio
{
  /// <summary>
  /// A 3D main menu.
  /// </summary>
  public class Menu_Trial
  {
    /// <summary>
    /// Normal menu display options.
    /// </summary>
    Model menu;
    /// <summary>
    /// The bones and their original transforms are read once in Load; Draw rebuilds each bone's
    /// transform from its stored original every frame, so rotations do not build up.
    /// </summary>
    ModelBone startText;
    ModelBone purchaseText;
    ModelBone creditsText;
    ModelBone exitText;
    Matrix startTextTransform;
    Matrix purchaseTextTransform;
    Matrix creditsTextTransform;
    Matrix exitTextTransform;
    Matrix[] boneTransforms;
    float startPositionValue;
    float purchasePositionValue;
    float creditsPositionValue;
    float exitPositionValue;
    bool visible;

    /// <summary>
    /// Rotation for the 3D start text.
    /// </summary>
    public float ModelRotation
    {
      get
      {
        return startPositionValue;
      }
      set
      {
        startPositionValue = value;
      }
    }

    /// <summary>
    /// Rotation for the 3D purchase text.
    /// </summary>
    public float PurchaseRotation
    {
      get
      {
        return purchasePositionValue;
      }
      set
      {
        purchasePositionValue = value;
      }
    }

    /// <summary>
    /// Rotation for the 3D credits text.
    /// </summary>
    public float CreditsRotation
    {
      get
      {
        return creditsPositionValue;
      }
      set
      {
        creditsPositionValue = value;
      }
    }

    /// <summary>
    /// Rotation for the 3D exit text.
    /// </summary>
    public float ExitRotation
    {
      get
      {
        return exitPositionValue;
      }
      set
      {
        exitPositionValue = value;
      }
    }

    /// <summary>
    /// Show the menu.
    /// </summary>
    public void Show(bool visible)
    {
      this.visible = visible;
    }

    /// <summary>
    /// Load the 3D menu model.
    /// </summary>
    public void Load(ContentManager content)
    {
      menu = content.Load<Model>("Menu_Trial");
      startText = menu.Bones["Start"];
      purchaseText = menu.Bones["Purchase"];
      creditsText = menu.Bones["Credits"];
      exitText = menu.Bones["Exit"];
      startTextTransform = startText.Transform;
      purchaseTextTransform = purchaseText.Transform;
      creditsTextTransform = creditsText.Transform;
      exitTextTransform = exitText.Transform;
      // Sized to the bone count so that CopyAbsoluteBoneTransformsTo can fill one matrix per bone.
      boneTransforms = new Matrix[menu.Bones.Count];
    }

    /// <summary>
    /// Render the 3D menu model.
    /// </summary>
    public void Draw(Matrix world, Matrix view, Matrix projection)
    {
      // Draw assumes Load has already run; it draws nothing until Show(true) has been called.
      if (visible)
      {
        // Setup
        menu.Root.Transform = world;
        // Each rotation is an absolute angle in radians about Y, taken from the matching rotation
        // property; for example a value of MathHelper.Pi turns the text to face backwards.
        Matrix startRotation = Matrix.CreateRotationY(startPositionValue);
        Matrix purchaseRotation = Matrix.CreateRotationY(purchasePositionValue);
        Matrix creditsRotation = Matrix.CreateRotationY(creditsPositionValue);
        Matrix exitRotation = Matrix.CreateRotationY(exitPositionValue);

        // Start
        startText.Transform = startRotation * startTextTransform;

        // Purchase
        purchaseText.Transform = purchaseRotation * purchaseTextTransform;

        // Credits
        creditsText.Transform = creditsRotation * creditsTextTransform;

        // Exit
        exitText.Transform = exitRotation * exitTextTransform;

        // Apply transformations
        menu.CopyAbsoluteBoneTransformsTo(boneTransforms);

        // Draw the model. A model can have multiple meshes, so loop.
        foreach (ModelMesh mesh in menu.Meshes)
        {
          // This is where the mesh orientation is set, as well as our camera and projection.
          foreach (BasicEffect effect in mesh.Effects)
          {
            // Each mesh uses the absolute transform of its parent bone, so a text rotation also
            // moves every mesh under that bone.
            effect.World = boneTransforms[mesh.ParentBone.Index];
            effect.View = view;
            effect.Projection = projection;
            effect.EnableDefaultLighting();
          }
          // Draw the mesh
          mesh.Draw();
        }
      }
    }
  }
}
