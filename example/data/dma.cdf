REF_TECH: [ tech 45 ] : nm
GEOMETRY: [ 0 0 300 300 ] : um
FQ: [ (F1) 100 (F2) 50 ] : MHz
V_LEVEL: [ (V1) 0.9 ] : V
TI_TIME: [ (F1,V1) 200 (F2,V1) 400 ] : us
SR_TIME: [ (V1) 8 ] : us
P_CORE: [ (F1,V1) 150 (F2,V1) 75 ] : mW
SP_CORE: [ (V1) 6 ] : mW
CORE_WRAPPER_PP: 1
FACTOR: [ (A) 1 (T) 1 (P) 1 (SP) 1 ]
