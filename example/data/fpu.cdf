REF_TECH: [ tech 45 ] : nm
GEOMETRY: [ 0 0 600 500 ] : um
FQ: [ (F1) 100 (F2) 50 ] : MHz
V_LEVEL: [ (V1) 0.9 (V2) 1.1 ] : V
TI_TIME: [ (F1,V1) 700 (F2,V1) 1400 (F1,V2) 500 (F2,V2) 1000 ] : us
SR_TIME: [ (V1) 15 (V2) 18 ] : us
P_CORE: [ (F1,V1) 250 (F2,V1) 125 (F1,V2) 360 (F2,V2) 180 ] : mW
SP_CORE: [ (V1) 9 (V2) 14 ] : mW
CORE_WRAPPER_PP: 3
FACTOR: [ (A) 1 (T) 1 (P) 1 (SP) 1 ]
