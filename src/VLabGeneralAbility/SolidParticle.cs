/*
 * Links a scene object to a solid drug in the chemistry engine and forwards that drug's mass,
 * temperature and electric potential changes to registered callbacks. The expected order is Init
 * first, which records the artifact id and starting amount. Then BindContainer or
 * BindTransToContainer subscribes a data filter on the current transfer container.
 * TransToContainer moves the drug block to another container and moves the subscriptions with it.
 * Each notification is matched against the current container id and throttled by a per-quantity
 * step. An optional bullet component added by InitBullet moves the drug when it enters or leaves a
 * physics system.
 */
using System;
using UnityEngine;
using RalvoRo.ChemistryEngine.Data;
using RalvoRo.ChemistryEngine.Interface;

using System.Collections.Generic;
using ASEVLabChemistryContainer;
using UnityEngine.Events; 
namespace VLabGeneralAbility
{
    public class SolidParticle : MonoBehaviour
    {
        // 在外部存储的剩余量缩放到(0, 1]的实际step数，例如: 初始剩余量10，当前step为10，如果当前剩余量为8，实际变化为(8/10) - (10/10) = -0.2，如果设定值为0.3，则不会触发msa；如果设定值为0.2则触发msa,如果为0，则表示不存在
        private float _massStep = 0f;
        /// <summary>
        /// Last reported remaining-amount scale, starting at 1 for the full initial amount.
        /// </summary>
        private float _currentMassScale = 1f;
        private float _temperatureStep = 0f;
        /// <summary>
        /// Last reported temperature. It starts at 0, so a first reading of 0 is never reported.
        /// </summary>
        private float _currentTemperature = 0f;
        private float _electricPotentialStep = 0f;
        private float _currentElectricPotential = 0f;
        private System.Action<float> _massAction = null;
        private System.Action<float> _temperatureAction = null;
        private System.Action<float> _electricPotentialAction = null;
        private System.Action<string> _TransToContainerAction = null;

        /// <summary>
        /// Serialized so the inspector shows it. A non-empty value also makes Init refuse to run
        /// again.
        /// </summary>
        [SerializeField]
        private string _artComponentID;

        [SerializeField]
        private int _drugId;

        [SerializeField]
        private float _amount;

        
        private ArtifactComponent _drugObj;

        public ArtifactComponent DrugObject { get { return _drugObj; } }
        
        private DataEventsFilter _solidEventsFilter;

        private PhenomenonEventFilter _phenomenonEventFilter;

        /// <summary>
        /// _container is the first bound container and blocks a second bind. _transToContainer is
        /// where the drug is now and where the filters are registered. _containerID mirrors
        /// _transToContainer's id for event matching.
        /// </summary>
        private Container _container;
        private Container _transToContainer;
        private string _containerID;

        public Container GetContainer()
        {
            return _container;
        }

        public Container GetLinkContainer()
        {
            return _transToContainer;
        }

        public string GetArtComponentID()
        {
            return _artComponentID;
        }

        /// <summary>
        /// 当未明确指定需要绑定到的器皿时需要调用此函数
        /// </summary>
        /// <param name="drugObj"></param>
        /// <param name="drugId"></param>
        /// <param name="amout"></param>
        /// <returns></returns>
        public bool Init(ArtifactComponent drugObj, int drugId, float amout)
        {
            if (!string.IsNullOrEmpty(_artComponentID))
            {
                Debug.LogError($"Drug Already Exist!");

                return false;
            }

            // Rejecting amounts at or below zero keeps the later division of mass by _amount
            // finite and positive.
            if (amout <= 0f)
            {
                Debug.LogError($"Drug amount is Zero!");

                return false;
            }

            _artComponentID = drugObj.ComponentID;
            _drugId = drugId;
            _amount = amout;
            _drugObj = drugObj;

            return true;
        }

        private BulletSolidParticle bsp;
        public bool InitBullet(string path,string _guid)
        {
            // Every call adds another BulletSolidParticle to this object.
            bsp = this.gameObject.AddComponent<BulletSolidParticle>();
            if (null == bsp)
                return false;

            bsp.InitColliderPath(path);

            // Entering a physics system moves the drug into that system's object's container.
            // Leaving moves it into the container on the bullet component's own object.
            bsp.EnterBulletSys.AddListener(OnEnterBullet);
            bsp.ExitBulletSys.AddListener(OnExitBullet);
            
            // The guid stored on this object's container is what the transfer callback receives
            // when the drug moves into that container.
            Container _c = this.gameObject.GetComponent<Container>();
            if (null != _c)
                _c.containerGuid = _guid;
            return true;
        }

        private void OnEnterBullet()
        {
            // The Unity object test also fails once the bullet component has been destroyed.
            if (bsp)
            {
                PhysicsSystem _ps = bsp._physicsSystem;
                if(null ==  _ps)
                {
                    Debug.Log(string.Format("PhysicsSystem不存在"));
                    return;
                }
                GameObject _go = _ps.GetGameObject();
                Container _c = _go.GetComponent<Container>();
                TransToContainer(_c);
            }
        }
        private void OnExitBullet()
        {
            if (bsp)
            {
                GameObject _go = bsp.GetGameObject();
                Container _c = _go.GetComponent<Container>();
                TransToContainer(_c);
            }
        }

        public bool SetBulletActive(bool input)
        {
            if (bsp)
            {
                bsp.SetSystemStatus(input);
                return true;
            }

            return false;
        }

        public void PickUpSoild()
        {
            if (bsp)
            {
                bsp.PickUpSoild();
            }
        }
        private void OnMassChange(object obj)
        {
            if (_massAction == null)
                return;

            // The value is parsed from its string form, so a value that is not a number throws a
            // FormatException here.
            float mass = float.Parse(obj.ToString());

            // 剩余量缩放
            float massScale = mass / _amount;

            // 距离上次触发相差不足, 差值不为0
            if (Math.Abs(_currentMassScale - massScale) < _massStep && massScale != 0f)
                return;

            // Example: amount 10, step 0.2, last scale 1.0. Mass 8 gives 0.8, a difference of 0.2,
            // which is not below the step, so it is reported. Mass 8.5 gives 0.85, a difference of
            // 0.15, which is skipped. A scale of 0 is always reported, and with a step of 0 every
            // event is reported.
            _currentMassScale = massScale;
            _massAction(_currentMassScale);
        }

        private void OnTemperatureChanged(object obj)
        {
            float temperature = float.Parse(obj.ToString());

            // 距离上次触发相差不足, 差值不为0, 差值不为25, 差值不为0
            if ((Math.Abs(_currentTemperature - temperature) < _temperatureStep && 25f != temperature)
                || _currentTemperature == temperature)
                return;

            // Example: last value 20, step 10. A new value of 25 differs by only 5 but is reported
            // because it equals 25. A new value of 26 is skipped. A value equal to the last one is
            // never reported.
            _currentTemperature = temperature;
            _temperatureAction(_currentTemperature);
        }

        private void OnElectricPotentialChanged(object obj)
        {
            float electricPotential = float.Parse(obj.ToString());

            // 距离上次触发相差不足, 差值不为0
            if (Math.Abs(_currentElectricPotential - electricPotential) < _electricPotentialStep && electricPotential != 0f)
                return;

            // Follows the same rule as mass. A change smaller than the step is dropped unless the
            // new value is 0, which is always reported.
            _currentElectricPotential = electricPotential;
            _electricPotentialAction(_currentElectricPotential);
        }

        public bool RegisterMassAction(System.Action<float> massAction, float massStep)
        {
            // Assignment replaces any earlier callback rather than adding to it. A step of 0 lets
            // every change through.
            _massStep = massStep;
            _massAction = massAction;
            
            return true;
        }

        public bool RegisterTemperatureAction(System.Action<float> temperatureAction, float temperatureStep)
        {
            _temperatureStep = temperatureStep;
            _temperatureAction = temperatureAction;

            return true;
        }

        public bool RegisterElectricPotentialAction(System.Action<float> electricPotentialAction, float electricPotentialStep)
        {
            _electricPotentialAction = electricPotentialAction;
            _electricPotentialStep = electricPotentialStep;

            return true;
        }

        public void TransToContainerCallback(System.Action<string> _action)
        {
            // Replaces any earlier callback. It receives the target container's guid on each
            // successful transfer.
            _TransToContainerAction = _action;
        }
        
        public bool BindContainer(Container container)
        {
            if (null == container)
            {
                return false;
            }

            // A second bind is refused until Destroy clears _container.
            if (null != _container)
            {
                Debug.LogError($"BindContainer Failed, container Already Exist!");

                return false;
            }

            // Both references start at the same container. Only this path registers the drug's
            // artifact id with the chemistry container; BindTransToContainer does not.
            _transToContainer = _container = container;

            _containerID = _transToContainer.GetChemistryContainerId();

            _transToContainer.GetChemistryContainer().AddArtIdDrug(_artComponentID);

            RegisterNotify();
            
            return true;
        }

        public bool BindTransToContainer(Container container, Container transToContainer)
        {
            if (null == container)
            {
                return false;
            }

            if (null != _container)
            {
                Debug.LogError($"BindContainer Failed, container Already Exist!");

                return false;
            }

            _container = container;

            if (null == transToContainer)
            {
                // Without a separate transfer target, events are watched on the bound container
                // itself.
                _transToContainer = _container;
            }
            else
            {
                _transToContainer = transToContainer;
            }

            _containerID = _transToContainer.GetChemistryContainerId();

            RegisterNotify();

            return true;
        }

        private void OnSolidArtChanged(object sender, DataEventArgs e)
        {
            // Events with no data are ignored.
            if (null == e || null == e.Datas)
            {
                return;
            }

            object objContainerID;
            if (!e.Datas.TryGetValue(ArtifactProperty.ContainerID, out objContainerID))
            {
                return;
            }

            // Drops events about this drug while it sits in any container other than the one
            // currently held.
            if (!_containerID.Equals(objContainerID.ToString()))
            {
                return;
            }

            // Each quantity is handled only when its callback is registered and the event carries
            // that property.
            if (null != _massAction)
            {
                object objMass;
                if (e.Datas.TryGetValue(ArtifactProperty.Mass, out objMass))
                {
                    OnMassChange(objMass);
                }
            }

            if (null != _temperatureAction)
            {
                object objTemperature;
                if (e.Datas.TryGetValue(ArtifactProperty.Temperature, out objTemperature))
                {
                    OnTemperatureChanged(objTemperature);
                }
            }

            if (null != _electricPotentialAction)
            {
                object objElectricPotential;
                if (e.Datas.TryGetValue(ArtifactProperty.ElectricPotential, out objElectricPotential))
                {
                    OnElectricPotentialChanged(objElectricPotential);
                }
            }
        }

        public bool TransToContainer(Container container)
        {
            // Compares engine container ids. If nothing is bound yet, the left side is null, the
            // ids differ, and the transfer goes ahead.
            if (_transToContainer?.GetChemistryContainerId() == container.GetChemistryContainerId())
            {
                Debug.LogError("Trans To The Same Container!");

                return false;
            }

            // Moves the drug block inside the chemistry engine from the current container to the
            // target. This step is skipped when there is no current container.
            _transToContainer?.GetChemistryContainer()?.TransBlockDrug("Mouth", container.GetChemistryContainerId(), "Mouth", _artComponentID);


            // The order matters. UnRegisterNotify works on _transToContainer, so it must run
            // before the switch. RegisterNotify runs after the switch so the filters attach to the
            // new container.
            UnRegisterNotify();

            _transToContainer = container;
            _containerID = _transToContainer.GetChemistryContainerId();
            _TransToContainerAction?.Invoke(container.containerGuid);

            RegisterNotify();

            return true;
        }

        private void UnRegisterNotify()
        {
            if (null != _solidEventsFilter)
            {
                // The solid filter is dropped and rebuilt on the next registration. The phenomenon
                // filter is kept so that RegisterNotify can reattach it to the new container.
                _transToContainer?.GetChemistryContainer().UnRegisterArtifactNotifyFilter(_solidEventsFilter);

                _solidEventsFilter = null;
            }

            if (null != _phenomenonEventFilter)
            {
                _transToContainer?.GetChemistryContainer().UnRegisterPhenomenonNotifyFilter(_phenomenonEventFilter);
            }
        }

        private void RegisterNotify()
        {
            // Watches four properties, and only for the artifact whose id matches this drug's
            // component id.
            _solidEventsFilter = new DataEventsFilter(
                this.OnSolidArtChanged,
                new List<string>()
               {
                   ArtifactProperty.Mass,
                   ArtifactProperty.ContainerID,
                   ArtifactProperty.Temperature,
                   ArtifactProperty.ElectricPotential,
               },
                new ParaData(ArtifactProperty.ArtifactID, _artComponentID)
            );

            _transToContainer?.GetChemistryContainer().RegisterArtifactNotifyFilter(_solidEventsFilter);

            // Carries a previously supplied phenomenon filter over to the current container.
            if (null != _phenomenonEventFilter)
            {
                _transToContainer?.GetChemistryContainer().RegisterPhenomenonNotifyFilter(_phenomenonEventFilter);
            }
        }

        public void RegisterPhenomenonNotifyFilter(PhenomenonEventFilter eventFilter)
        {
            // Stored so that it follows the drug through later transfers. It is also registered at
            // once if a container is already held.
            _phenomenonEventFilter = eventFilter;

            _transToContainer?.GetChemistryContainer().RegisterPhenomenonNotifyFilter(_phenomenonEventFilter);
        }

        public void UnRegisterPhenomenonNotifyFilter(PhenomenonEventFilter eventFilter)
        {
            // Clearing the stored filter stops later transfers from registering it again.
            _transToContainer?.GetChemistryContainer().UnRegisterPhenomenonNotifyFilter(_phenomenonEventFilter);
            _phenomenonEventFilter = null;
        }

        public void Destroy()
        {
            // Detaches the filters from the current container and clears both references, which
            // lets BindContainer succeed again.
            UnRegisterNotify();

            _transToContainer = _container = null;
        }
    }
}
