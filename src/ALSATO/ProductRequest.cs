/*
 * A service in which the customer asks for a product: the hero must hold it in the inventory, and it is consumed
 * when the service is given. The balloon shows the product.
 */
using UnityEngine;

namespace ALSATO
{
    public class ProductRequest : HeroService
    {
        public Product product;

        public override Sprite GetBalloonSprite()
        {
            return product ? product.sprite : base.GetBalloonSprite();
        }
    }
}
