/*
 * Makes the balloons, each in its own world-space canvas under the manager, at the given world position; a
 * balloon shown on the camera is put just in front of it.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class BalloonManager : Singleton<BalloonManager>
    {
        /// <summary>
        /// The balloon prefabs asset shared by every Create call.
        /// </summary>
        static BalloonParameters Parameters => ScriptableObjectSingleton<BalloonParameters>.Instance;

        T Create<T>(T prefab, Vector3 position) where T : Balloon
        {
            // Each balloon gets its own world canvas under the manager; root is set to that canvas
            // so that Balloon.Close destroys the whole canvas.
            Canvas canvas = PlaneProjHelper.AddWorldCanvas(prefab.name, position, transform);
            T balloon = Instantiate(prefab, canvas.transform, false);
            balloon.root = canvas.gameObject;
            Camera camera = PlaneProj.GetMainCamera();
            if (balloon.zPosition == Balloon.zPositionEnum.onCamera && camera)
            {
                // Moves the canvas 0.1 beyond the near clip plane from the camera's z: with the
                // camera at z -10 and near 0.3 it lands at -9.6. Without a main camera the given
                // position stays.
                canvas.transform.position = new Vector3(position.x, position.y, camera.transform.position.z + camera.nearClipPlane + 0.1f);
            }
            return balloon;
        }

        public DialogBalloon CreateDialogBalloon(Vector3 position, BalloonParameters.BalloonPointer pointer, string text, DialogBalloon prefab = null)
        {
            // A given prefab replaces the default dialog balloon.
            DialogBalloon balloon = Create(prefab ? prefab : Parameters.dialogBalloon, position);
            balloon.Init(pointer, text);
            return balloon;
        }

        public Balloon CreateStationBalloon(Vector3 position, StationParameters station, Customer customer)
        {
            Balloon balloon = Create(Parameters.stationBalloon, position);
            // The customer is what a click on the balloon selects.
            balloon.customer = customer;
            balloon.ChangeBalloonDisplayedSprite(station.balloonSprite);
            return balloon;
        }

        public ServiceBalloon CreateServiceBalloon(Vector3 position, Service service, int count, Customer customer = null)
        {
            ServiceBalloon balloon = Create(Parameters.serviceBalloon, position);
            balloon.customer = customer;
            balloon.Init(service, count);
            // Raised after Init, with the balloon's canvas object as the argument.
            GameEventSystem.Events.onServiceBalloonCreated.Invoke(balloon.root);
            return balloon;
        }

        public ObjectiveBallon CreateObjectiveBalloon(Vector3 position, BaseObjective objective, bool canFail = false)
        {
            ObjectiveBallon balloon = Create(Parameters.objectiveBalloon, position);
            balloon.Init(objective, canFail);
            return balloon;
        }
    }
}
