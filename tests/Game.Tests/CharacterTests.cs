using ALSATO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CharacterTests : PlayerTest
    {
        static CharacterBuilder Builder => Resources.Load<CharacterBuilder>("Characters/CharacterBuilder");

        static string Look(Character c)
        {
            var block = new MaterialPropertyBlock();
            c.headSkinnedMeshRenderer.GetPropertyBlock(block);
            return c.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().sharedMesh.name + " "
                + c.transform.Find("Hair/HairMesh").GetComponent<SkinnedMeshRenderer>().sharedMesh.name + " "
                + block.GetTexture(Shader.PropertyToID("_MainTex")).name + " " + block.GetColor(Shader.PropertyToID("_SkinColor"));
        }

        [Fact]
        public void BuiltCustomers_LookDifferent_AndARebuildKeepsTheLook()
        {
            Character first = Builder.Build(Vector3.zero);
            Character second = Builder.Build(Vector3.right);
            Player.Frame();

            Assert.NotEqual(Look(first), Look(second));
            Assert.NotEqual(first.voicePack, second.voicePack);
            Assert.NotNull(first.GetComponent<Customer>());
            Assert.Equal("BalloonAnchor", first.balloonAnchor.name);
            Assert.Single(first.GetComponentsInChildren<HeadGroup>());
            Assert.NotNull(first.headSkinnedMeshRenderer.GetComponent<CustomerMaterialController>());

            CharacterBuilder.BuildParameters kept = Builder.buildParameters;
            string look = Look(second);
            Assert.Same(second, Builder.Build(ref kept, Vector3.zero));
            Assert.Equal(look, Look(second));
            Assert.Single(second.GetComponentsInChildren<HeadGroup>());
        }
    
        [Fact]
        public void Face_FollowsTheMood_AndBlinks()
        {
            Character character = Builder.Build(Vector3.zero);
            var customer = character.GetComponent<Customer>();
            SkinnedMeshRenderer head = character.headSkinnedMeshRenderer;
            customer.mood.Init(customer);
            float blink = 0f;
            for (int i = 0; i < 150; i++)
            {
                Player.Frame();
                blink = Mathf.Max(blink, head.GetBlendShapeWeight(13));
            }
            Assert.Equal(100f, blink);
            Assert.Equal(10f, head.GetBlendShapeWeight(17));
            Assert.Equal(0f, head.GetBlendShapeWeight(0));

            customer.mood.IncreaseMood(CustomerMood.MoodSource.Hero, 5);
            Player.Wait(0.5f);
            Assert.Equal(80f, head.GetBlendShapeWeight(0));
            Assert.Equal(0f, head.GetBlendShapeWeight(17));

            customer.mood.SetStateToBeforeMoodDropping(0, 100);
            customer.mood.Tick(1000f);
            Player.Wait(0.5f);
            Assert.Equal(70f, head.GetBlendShapeWeight(4));
            Assert.Equal(0f, head.GetBlendShapeWeight(0));
            Assert.Equal(1f, head.sharedMaterial.GetFloat(Shader.PropertyToID("_Angriness")));
        }
    }
}
