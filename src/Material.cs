using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace ZennoNor
{
    public class Material
    {
        /// <summary>
        /// Gives every mesh part its own clone of replacementEffect, copying the texture from the
        /// old effect it replaces.
        /// </summary>
        public static void ChangeEffectUsedByModel(Model model, Effect replacementEffect)
        {
            // We want to keep track of which effects we've already cloned.
            Dictionary<Effect, Effect> effectMapping = new Dictionary<Effect, Effect>();

            foreach (ModelMesh mesh in model.Meshes)
            {
                // Scan over all the effects currently on the mesh.
                foreach (BasicEffect oldEffect in mesh.Effects)
                {
                    // If we haven't already seen this effect...
                    if (!effectMapping.ContainsKey(oldEffect))
                    {
                        // Clone our replacement effect.
                        // We have to use the Clone method instead of the Effect copy constructor
                        // because the Effect type doesn't have a public parameterless constructor,
                        // so there is no way for subclasses like SkinnedEffect to define public
                        // copy constructors.
                        Effect newEffect = replacementEffect.Clone();

                        // The replacement effect must expose Texture and TextureEnabled
                        // parameters, or the indexer yields null and SetValue fails.
                        if (oldEffect.Texture != null)
                        {
                            newEffect.Parameters["Texture"].SetValue(oldEffect.Texture);
                            newEffect.Parameters["TextureEnabled"].SetValue(oldEffect.TextureEnabled);
                        }
                        else
                        {
                            newEffect.Parameters["TextureEnabled"].SetValue(false);
                        }
                        effectMapping.Add(oldEffect, newEffect);
                    }
                }

                // Replace all the effects with the effects we just cloned.
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Every part effect was registered in the loop above, so this lookup cannot
                    // miss.
                    meshPart.Effect = effectMapping[meshPart.Effect];
                }
            }
        }
    }
}
